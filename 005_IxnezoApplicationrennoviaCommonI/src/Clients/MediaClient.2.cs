using System.Globalization;
using System.IO;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Media;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>
/// Client pour le endpoint /api/v1/media
/// </summary>
public class MediaClient : BaseRestClient, IMediaClient
{

    private readonly MediaUploader _uploader;

    public MediaClient(
        HttpClient httpClient,
        JsonSerializerOptions jsonOptions,
        IRetryPolicy retryPolicy,
        IShopApiOptions options,
        ILogger<MediaClient> logger)
        : base(httpClient, jsonOptions, retryPolicy, logger)
    {
        // The uploader gets the same HttpClient and JSON options, plus the shop options. It is not
        // given the retry policy, so uploads do not go through the base class's retry path.
        _uploader = new MediaUploader(httpClient, jsonOptions, options, logger);
    }

    /// <summary>
    /// GET /api/v1/media - Liste tous les médias
    /// </summary>
    public Task<IValuesResult<MediaSyncDto>> GetAsync(
        IPaging paging,
        MediaListQueryDto? query = null,
        CancellationToken ct = default)
    {
        var q = new List<KeyValuePair<string, string?>>
        {
            new("page", (paging.Page + 1).ToString(System.Globalization.CultureInfo.InvariantCulture)),
            new("page_size", paging.PageSize > 0 ? paging.PageSize.ToString(System.Globalization.CultureInfo.InvariantCulture) : null)
        };
        // synced_since is always added, as null when query or its date is null. A set date is
        // converted to UTC and written in the round-trip "o" format, independent of culture.
        q.Add(new("synced_since", query?.SyncedSince?.ToUniversalTime().ToString("o", System.Globalization.CultureInfo.InvariantCulture)));
        // Media paging follows the same one-based rule: Page 0 is sent as page=1.
        return GetListAsync<MediaSyncDto>(
            $"media{BuildQuery(q)}",
            ct);
    }

    /// <summary>
    /// GET /api/v1/media/{wpId} - Détail d'un média
    /// </summary>
    public new Task<IValueResult<MediaSyncDto>> GetByIdAsync(long wpId, CancellationToken ct = default)
    {
        // This hides the base GetByIdAsync. The explicit base call prevents a match with the paged
        // GetAsync overload.
        return base.GetAsync<MediaSyncDto>($"media/{wpId}", ct);
    }

    /// <summary>
    /// PUT /api/v1/media/{wpId} - Met à jour un média
    /// </summary>
    public Task<IValueResult<MediaSyncDto>> UpdateAsync(long wpId, MediaSyncDto media, CancellationToken ct = default)
    {
        // The whole DTO is sent under wpId. The result is the media item as the API returns it.
        return PutAsync<MediaSyncDto, MediaSyncDto>(
            $"media/{wpId}",
            media,
            ct);
    }

    /// <summary>
    /// DELETE /api/v1/media/{wpId} - Supprime un média
    /// </summary>
    public Task<IValueResult<DeleteResultDto>> DeleteAsync(long wpId, CancellationToken ct = default)
    {
        // The generic type argument makes this call the base DeleteAsync<T> instead of this
        // method, so it does not recurse.
        return DeleteAsync<DeleteResultDto>($"media/{wpId}", ct);
    }
    /// <summary>
    /// POST /api/v1/media - Upload d'un fichier binaire avec métadonnées
    /// </summary>
    /// <param name="content">Flux du fichier à uploader</param>
    /// <param name="fileName">Nom du fichier (doit contenir l'extension, ex: "photo.jpg")</param>
    /// <param name="metadata">Métadonnées du média</param>
    /// <param name="progress">Progression de l'envoi</param>
    /// <param name="ct">Token d'annulation</param>
    /// <returns>Résultat avec récupération du média créé</returns>
    public Task<IValueResult<MediaSyncDto>> UploadAsync(
        Stream content,
        string fileName,
        MediaUploadMetadataDto metadata,
        IProgress<long>? progress = null,
        CancellationToken ct = default)
    {
        // Uploading is delegated entirely to the uploader, which builds its own request from the
        // stream, file name and metadata. Progress is reported as a long.
        return _uploader.UploadAsync(content, fileName, metadata, progress, ct);
    }

}
