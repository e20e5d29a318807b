/*
 * Manages media categories over REST with a paged list, which can be narrowed to records synced
 * after a given moment, plus fetch, create, update and delete by numeric id. Each method only
 * builds the relative path, and for the list its query string, then leaves the request and result
 * wrapping to the shared base class.
 */
using System.Globalization;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.MediaCategories;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>HTTP client for media-category master-data management.</summary>
public class MediaCategoryClient(
    HttpClient httpClient,
    System.Text.Json.JsonSerializerOptions jsonOptions,
    IRetryPolicy retryPolicy,
    Microsoft.Extensions.Logging.ILogger<MediaCategoryClient> logger)
    : BaseRestClient(httpClient, jsonOptions, retryPolicy, logger), IMediaCategoryClient
{
    /// <inheritdoc />
    public Task<IValuesResult<MediaCategorySyncDto>> GetAsync(
        IPaging paging, DateTime? syncedSince = null, CancellationToken ct = default)
    {
        // Page is sent one higher than given, page_size is left null for a zero or negative size,
        // and synced_since is null when no moment is passed. A given moment is converted to UTC
        // and written in the round-trip "o" format ending in Z; that conversion treats an
        // Unspecified DateTime as local time.
        var query = BuildQuery(new List<KeyValuePair<string, string?>>
        {
            new("page", (paging.Page + 1).ToString(CultureInfo.InvariantCulture)),
            new("page_size", paging.PageSize > 0 ? paging.PageSize.ToString(CultureInfo.InvariantCulture) : null),
            new("synced_since", syncedSince?.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture)),
        });
        return GetListAsync<MediaCategorySyncDto>($"media-categories{query}", ct);
    }

    /// <inheritdoc />
    public Task<IValueResult<MediaCategorySyncDto>> GetByIdAsync(long wpId, CancellationToken ct = default)
        => GetAsync<MediaCategorySyncDto>($"media-categories/{wpId}", ct);

    /// <inheritdoc />
    public Task<IValueResult<MediaCategorySyncDto>> CreateAsync(MediaCategorySyncDto category, CancellationToken ct = default)
        => PostAsync<MediaCategorySyncDto, MediaCategorySyncDto>("media-categories", category, ct);

    /// <inheritdoc />
    public Task<IValueResult<MediaCategorySyncDto>> UpdateAsync(long wpId, MediaCategorySyncDto category, CancellationToken ct = default)
        => PutAsync<MediaCategorySyncDto, MediaCategorySyncDto>($"media-categories/{wpId}", category, ct);

    /// <inheritdoc />
    public Task<IValueResult<DeleteResultDto>> DeleteAsync(long wpId, CancellationToken ct = default)
        => DeleteAsync<DeleteResultDto>($"media-categories/{wpId}", ct);
}
