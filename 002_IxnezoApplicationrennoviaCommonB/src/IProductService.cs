/*
 * Contract for product maintenance. A product is created either from a full dto or from a category
 * plus a media thumbnail, with an optional name and global property. Products are queried by id
 * set or by a filter dto, and both queries are paged.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Filter;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services;

/// <summary>
/// Creates, modifies, deletes and queries products.
/// </summary>
public interface IProductService : IService, IDisposable
{
    ValueResult<ProductDto> Create(ProductDto dtoProduct);
    ValuesResult<ProductDto> CreateByCategory(long productCategoryId, long mediaThumbId, string? name = null, long? globalPropertyId = null);
    ValueResult<ProductDto> Modify(ProductDto dtoProduct);
    /// <summary>
    /// deleteRelated defaults to true, so callers opt out by passing false.
    /// </summary>
    ValuesResult<ProductDto> Delete(IEnumerable<long> productIds, bool deleteRelated = true);
    ValuesResult<ProductDto> GetById(IEnumerable<long> productIds, Paging paging);
    ValuesResult<ProductDto> GetByFilter(ProductFilterDto dtoFilterProduct, Paging paging);
}
