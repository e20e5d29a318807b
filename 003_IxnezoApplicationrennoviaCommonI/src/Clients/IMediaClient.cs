/*
 * Reads, updates and deletes media records by shop id, lists them a page at a time with an
 * optional MediaListQueryDto, and uploads files; reached as IShopSyncClient.Media. It has no
 * CreateAsync, so a new record comes from UploadAsync.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Media;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

/// <summary>Media records and file upload.</summary>
public interface IMediaClient
{
    Task<IValuesResult<MediaSyncDto>> GetAsync(IPaging paging, MediaListQueryDto? query = null, CancellationToken ct = default);

    Task<IValueResult<MediaSyncDto>> GetByIdAsync(long wpId, CancellationToken ct = default);

    /// <summary>
    /// Update takes the whole MediaSyncDto along with the wpId that names the record.
    /// </summary>
    Task<IValueResult<MediaSyncDto>> UpdateAsync(long wpId, MediaSyncDto media, CancellationToken ct = default);

    Task<IValueResult<DeleteResultDto>> DeleteAsync(long wpId, CancellationToken ct = default);

    /// <summary>Uploads a file with its metadata; the result's WpId is the new media id.</summary>
    Task<IValueResult<MediaSyncDto>> UploadAsync(Stream content, string fileName, MediaUploadMetadataDto metadata,
        IProgress<long>? progress = null, CancellationToken ct = default);
}
