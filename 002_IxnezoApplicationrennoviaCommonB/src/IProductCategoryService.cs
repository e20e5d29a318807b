/*
 * Contract for the category side of the product catalogue. Unlike most services here, it returns
 * the concrete ValueResult and ValuesResult types rather than their interfaces. A category is
 * created from a name and code. It is then linked to global properties with an optional price,
 * placed under product tree nodes, and given mandatory products with an amount and a type. Tree
 * operations take a nullable node id and return tree entries, and category lookups can be filtered
 * by a set of those tree entries.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services;

/// <summary>
/// Manages product categories, their properties, their place in the product tree
/// and their mandatory products.
/// </summary>
public interface IProductCategoryService : IService, IDisposable
{
    ValueResult<ProductCategoryDto> Create(string name, string code);
    ValueResult<ProductCategoryDto> Modify(ProductCategoryDto dtoProductCategory);
    ValuesResult<ProductCategoryDto> Delete(long productCategoryId);
    /// <summary>
    /// includeRelated defaults to false, so callers must opt in explicitly.
    /// </summary>
    ValuesResult<ProductCategoryDto> GetById(long productCategoryId, Paging paging, bool includeRelated = false);

    ValuesResult<ProductCategoryPropertyDto> GetCategoryProperties(long productCategoryId);
    /// <summary>
    /// A category property is addressed by the pair of category id and global property id; price is
    /// nullable in both add and modify.
    /// </summary>
    ValueResult<ProductCategoryPropertyDto> AddCategoryProperty(long productCategoryId, long globalPropertyId, decimal? price);
    ValueResult<ProductCategoryPropertyDto> ModifyCategoryProperty(long productCategoryId, long globalPropertyId, decimal? price);
    ValuesResult<ProductCategoryPropertyDto> RemoveCategoryProperty(long productCategoryId, long globalPropertyId);

    ValuesResult<ProductCategoryDto> GetByIds(IEnumerable<long> productCategoryIds, Paging paging);
    ValuesResult<ProductCategoryDto> GetByStructure(IEnumerable<ProductTreeDto> dtoProductTrees, Paging paging);

    /// <summary>
    /// productTreeId may be null; isRecursive defaults to false, so only one level is requested
    /// unless the caller asks otherwise.
    /// </summary>
    ValuesResult<ProductTreeDto> GetChildCategoriesStructure(long? productTreeId, bool isRecursive = false);
    ValuesResult<ProductTreeDto> AssignProductCategoriesStructure(long? productTreeId, IEnumerable<long> productCategoryIds);
    ValuesResult<ProductTreeDto> RemoveProductCategoriesStructure(long? productTreeId, IEnumerable<long> productCategoryIds);
    ValuesResult<ProductTreeDto> DeleteStructure(long productTreeId);

    ValueResult<ProductCategoryDto> AddMandatoryProduct(long productCategoryId, long productId, int amount, MandatoryProductType type);
    ValueResult<ProductCategoryDto> RemoveMandatoryProduct(long productCategoryId, long productId);
    ValueResult<MandatoryProductDto> ModifyMandatoryProduct(MandatoryProductDto dtoMandatoryProduct);
}
