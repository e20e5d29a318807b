/*
 * Creates, reads, updates and deletes product categories by shop id, and lists them a page at a
 * time with an optional ProductCategoryListQueryDto. It also rebuilds the category tree from a set
 * of nodes, and is reached as IShopSyncClient.ProductCategories.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Products;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

/// <summary>Shop product categories, keyed by their shop id.</summary>
public interface IProductCategoryClient
{
    Task<IValuesResult<ProductCategorySyncDto>> GetAsync(IPaging paging, ProductCategoryListQueryDto? query = null, CancellationToken ct = default);

    Task<IValueResult<ProductCategorySyncDto>> GetByIdAsync(long wpId, CancellationToken ct = default);

    Task<IValueResult<ProductCategorySyncDto>> CreateAsync(ProductCategorySyncDto category, CancellationToken ct = default);

    /// <summary>
    /// Update names the category by wpId and sends the whole ProductCategorySyncDto.
    /// </summary>
    Task<IValueResult<ProductCategorySyncDto>> UpdateAsync(long wpId, ProductCategorySyncDto category, CancellationToken ct = default);

    Task<IValueResult<DeleteResultDto>> DeleteAsync(long wpId, CancellationToken ct = default);

    /// <summary>
    /// Takes a whole set of ProductTreeNodeDto in one call, rather than one category named by wpId.
    /// </summary>
    Task<IValueResult<ProductTreeRebuildResultDto>> RebuildTreeAsync(IEnumerable<ProductTreeNodeDto> nodes, CancellationToken ct = default);
}
