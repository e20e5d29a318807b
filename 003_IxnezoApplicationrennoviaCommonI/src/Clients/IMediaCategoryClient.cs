/*
 * Creates, reads, updates and deletes media categories by shop id, and lists them a page at a time
 * with an optional syncedSince time; reached as IShopSyncClient.MediaCategories.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.MediaCategories;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

/// <summary>Media-category master data.</summary>
public interface IMediaCategoryClient
{
    /// <summary>
    /// The time filter is a plain parameter here, while media, products and product categories pass
    /// theirs in a query DTO.
    /// </summary>
    Task<IValuesResult<MediaCategorySyncDto>> GetAsync(IPaging paging, DateTime? syncedSince = null, CancellationToken ct = default);

    Task<IValueResult<MediaCategorySyncDto>> GetByIdAsync(long wpId, CancellationToken ct = default);

    Task<IValueResult<MediaCategorySyncDto>> CreateAsync(MediaCategorySyncDto category, CancellationToken ct = default);

    Task<IValueResult<MediaCategorySyncDto>> UpdateAsync(long wpId, MediaCategorySyncDto category, CancellationToken ct = default);

    Task<IValueResult<DeleteResultDto>> DeleteAsync(long wpId, CancellationToken ct = default);
}
