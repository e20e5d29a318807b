using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.MediaCategories;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>
/// Client pour le endpoint /api/v1/media-categories
/// </summary>
public class MediaCategoryClient : BaseRestClient, IMediaCategoryClient
{
    public MediaCategoryClient(
        HttpClient httpClient,
        JsonSerializerOptions jsonOptions,
        IRetryPolicy retryPolicy,
        ILogger<MediaCategoryClient> logger)
        : base(httpClient, jsonOptions, retryPolicy, logger)
    {
    }

    /// <summary>
    /// GET /api/v1/media-categories - Liste toutes les catégories
    /// </summary>
    public Task<IValuesResult<MediaCategorySyncDto>> GetAsync(
        IPaging paging,
        DateTime? syncedSince = null,
        CancellationToken ct = default)
    {
        // Page 0 becomes page=1, because the API is one-based. A page size of zero or less is
        // passed as null.
        var query = new List<KeyValuePair<string, string?>>
        {
            new("page", (paging.Page + 1).ToString(System.Globalization.CultureInfo.InvariantCulture)),
            new("page_size", paging.PageSize > 0 ? paging.PageSize.ToString(System.Globalization.CultureInfo.InvariantCulture) : null)
        };
        // synced_since is always added, as null when no date is given. A non-null date is
        // converted to UTC and written in the round-trip "o" format, so local-time values and the
        // culture do not change the sent timestamp.
        query.Add(new("synced_since", syncedSince?.ToUniversalTime().ToString("o", System.Globalization.CultureInfo.InvariantCulture)));

        return GetListAsync<MediaCategorySyncDto>(
            $"media-categories{BuildQuery(query)}",
            ct);
    }

    /// <summary>
    /// GET /api/v1/media-categories/{wpId} - Détail d'une catégorie
    /// </summary>
    public new Task<IValueResult<MediaCategorySyncDto>> GetByIdAsync(long wpId, CancellationToken ct = default)
    {
        // "new" hides the base GetByIdAsync. The explicit base.GetAsync call reaches the generic
        // single-item GET, not this class's paged GetAsync.
        return base.GetAsync<MediaCategorySyncDto>($"media-categories/{wpId}", ct);
    }

    /// <summary>
    /// POST /api/v1/media-categories - Crée une nouvelle catégorie
    /// </summary>
    public Task<IValueResult<MediaCategorySyncDto>> CreateAsync(MediaCategorySyncDto category, CancellationToken ct = default)
    {
        // The same DTO type serves as both the request body and the created result.
        return PostAsync<MediaCategorySyncDto, MediaCategorySyncDto>(
            "media-categories",
            category,
            ct);
    }

    /// <summary>
    /// PUT /api/v1/media-categories/{wpId} - Met à jour une catégorie
    /// </summary>
    public Task<IValueResult<MediaCategorySyncDto>> UpdateAsync(long wpId, MediaCategorySyncDto category, CancellationToken ct = default)
    {
        // wpId in the path picks the category to change. The body is sent as given.
        return PutAsync<MediaCategorySyncDto, MediaCategorySyncDto>(
            $"media-categories/{wpId}",
            category,
            ct);
    }

    /// <summary>
    /// DELETE /api/v1/media-categories/{wpId} - Supprime une catégorie
    /// </summary>
    public Task<IValueResult<DeleteResultDto>> DeleteAsync(long wpId, CancellationToken ct = default)
    {
        // The explicit generic argument selects the base DeleteAsync<T>, not this non-generic
        // overload, so the call does not recurse.
        return DeleteAsync<DeleteResultDto>($"media-categories/{wpId}", ct);
    }
}
