namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services;

using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

/// <summary>
/// Category operations report through ValueResult for a single item and ValuesResult for lists, so
/// callers read the outcome from the result.
/// </summary>
public interface IProductCategoryService : IService
{
    public ValueResult<ProductCategoryDto> Create(string name, string code);
    public ValueResult<ProductCategoryDto> Modify(ProductCategoryDto dtoProductCategory);
    public ValuesResult<ProductCategoryDto> Delete(long productCategoryId);
    /// <summary>
    /// GetById takes a paging argument and returns a list even though it looks up one id;
    /// includeRelated defaults to false.
    /// </summary>
    public ValuesResult<ProductCategoryDto> GetById(long productCategoryId, Paging paging, bool includeRelated = false);
    public ValuesResult<ProductCategoryPropertyDto> GetCategoryProperties(long productCategoryId);
    /// <summary>
    /// A null price is allowed when a global property is attached to a category.
    /// </summary>
    public ValueResult<ProductCategoryPropertyDto> AddCategoryProperty(long productCategoryId, long globalPropertyId, decimal? price);
    public ValueResult<ProductCategoryPropertyDto> ModifyCategoryProperty(long productCategoryId, long globalPropertyId, decimal? price);
    public ValuesResult<ProductCategoryPropertyDto> RemoveCategoryProperty(long productCategoryId, long globalPropertyId);
    public ValuesResult<ProductCategoryDto> GetByIds(IEnumerable<long> productCategoryIds, Paging paging);
    public ValuesResult<ProductCategoryDto> GetByStructure(IEnumerable<ProductTreeDto> dtoProductTrees, Paging paging);
    /// <summary>
    /// A null productTreeId is accepted; isRecursive defaults to false, which limits the result to
    /// direct children unless the caller asks for more.
    /// </summary>
    public ValuesResult<ProductTreeDto> GetChildCategoriesStructure(long? productTreeId, bool isRecursive = false);
    /// <summary>
    /// Assigning and removing take many category ids against one tree node, which may be null.
    /// </summary>
    public ValuesResult<ProductTreeDto> AssignProductCategoriesStructure(long? productTreeId, IEnumerable<long> productCategoryIds);
    public ValuesResult<ProductTreeDto> RemoveProductCategoriesStructure(long? productTreeId, IEnumerable<long> productCategoryIds);
    public ValuesResult<ProductTreeDto> DeleteStructure(long productTreeId);

    /// <summary>
    /// A mandatory product is tied to a category with an amount and a MandatoryProductType.
    /// </summary>
    public ValueResult<ProductCategoryDto> AddMandatoryProduct(long productCategoryId, long productId, int amount, MandatoryProductType type);
    public ValueResult<ProductCategoryDto> RemoveMandatoryProduct(long productCategoryId, long productId);
    public ValueResult<MandatoryProductDto> ModifyMandatoryProduct(MandatoryProductDto dtoMandatoryProduct);

}
