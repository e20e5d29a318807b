/*
 * Creates, reads, updates and deletes shop products by shop id and lists them a page at a time
 * with an optional ProductListQueryDto; reached as IShopSyncClient.Products.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Products;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

/// <summary>Shop products, keyed by their shop id.</summary>
public interface IProductClient
{
    /// <summary>
    /// ProductListQueryDto offers SyncedSince and TrashedSince, both nullable.
    /// </summary>
    Task<IValuesResult<ProductSyncDto>> GetAsync(IPaging paging, ProductListQueryDto? query = null, CancellationToken ct = default);

    Task<IValueResult<ProductSyncDto>> GetByIdAsync(long wpId, CancellationToken ct = default);

    Task<IValueResult<ProductSyncDto>> CreateAsync(ProductSyncDto product, CancellationToken ct = default);

    /// <summary>
    /// Update names the product by wpId and sends the whole ProductSyncDto.
    /// </summary>
    Task<IValueResult<ProductSyncDto>> UpdateAsync(long wpId, ProductSyncDto product, CancellationToken ct = default);

    Task<IValueResult<DeleteResultDto>> DeleteAsync(long wpId, CancellationToken ct = default);
}
