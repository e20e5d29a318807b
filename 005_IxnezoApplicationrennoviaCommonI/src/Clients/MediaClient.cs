/*
 * Lists, fetches, updates and deletes media records through the shared REST base class and hands
 * file uploads to a separate uploader. The uploader is built once in the constructor from the same
 * HttpClient, JSON options and logger plus the shop API options. Only the base-class calls receive
 * the retry policy.
 */
using System.Globalization;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Media;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>HTTP client for media catalogue management and attachment upload.</summary>
public class MediaClient : BaseRestClient, IMediaClient
{
    /// <summary>
    /// Created in the constructor and used only by UploadAsync; all other calls go through the base
    /// class instead.
    /// </summary>
    private readonly MediaUploader _uploader;

    /// <summary>Initializes the client with the configured upload path and multipart chunk size.</summary>
    public MediaClient(
        HttpClient httpClient,
        System.Text.Json.JsonSerializerOptions jsonOptions,
        IRetryPolicy retryPolicy,
        IShopApiOptions options,
        Microsoft.Extensions.Logging.ILogger<MediaClient> logger)
        : base(httpClient, jsonOptions, retryPolicy, logger)
    {
        _uploader = new MediaUploader(httpClient, jsonOptions, options, logger);
    }

    /// <inheritdoc />
    public Task<IValuesResult<MediaSyncDto>> GetAsync(IPaging paging, MediaListQueryDto? query = null, CancellationToken ct = default)
    {
        // Only SyncedSince is read from the optional query object. A null query or a null value
        // leaves synced_since null; otherwise the value goes out as UTC in round-trip format. Page
        // is sent one higher than given.
        var allParams = BuildQuery(new List<KeyValuePair<string, string?>>
        {
            new("page", (paging.Page + 1).ToString(CultureInfo.InvariantCulture)),
            new("page_size", paging.PageSize > 0 ? paging.PageSize.ToString(CultureInfo.InvariantCulture) : null),
            new("synced_since", query?.SyncedSince?.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture)),
        });
        // The built query string is appended directly after the media path.
        return GetListAsync<MediaSyncDto>($"media{allParams}", ct);
    }

    /// <inheritdoc />
    public Task<IValueResult<MediaSyncDto>> GetByIdAsync(long wpId, CancellationToken ct = default)
        => GetAsync<MediaSyncDto>($"media/{wpId}", ct);

    /// <inheritdoc />
    public Task<IValueResult<MediaSyncDto>> UpdateAsync(long wpId, MediaSyncDto media, CancellationToken ct = default)
        => PutAsync<MediaSyncDto, MediaSyncDto>($"media/{wpId}", media, ct);

    /// <inheritdoc />
    public Task<IValueResult<DeleteResultDto>> DeleteAsync(long wpId, CancellationToken ct = default)
        => DeleteAsync<DeleteResultDto>($"media/{wpId}", ct);

    /// <inheritdoc />
    public Task<IValueResult<MediaSyncDto>> UploadAsync(
        Stream content, string fileName, MediaUploadMetadataDto metadata,
        IProgress<long>? progress = null, CancellationToken ct = default)
        => _uploader.UploadAsync(content, fileName, metadata, progress, ct);
}
