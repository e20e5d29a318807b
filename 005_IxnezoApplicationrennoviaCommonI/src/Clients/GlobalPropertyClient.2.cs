using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.GlobalProperties;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>
/// Client pour le endpoint /api/v1/global-properties
/// </summary>
public class GlobalPropertyClient : BaseRestClient, IGlobalPropertyClient
{
    public GlobalPropertyClient(
        HttpClient httpClient,
        JsonSerializerOptions jsonOptions,
        IRetryPolicy retryPolicy,
        ILogger<GlobalPropertyClient> logger)
        : base(httpClient, jsonOptions, retryPolicy, logger)
    {
    }

    /// <summary>
    /// GET /api/v1/global-properties - Liste toutes les propriétés globales
    /// </summary>
    public Task<IValuesResult<GlobalPropertySyncDto>> GetAsync(
        IPaging paging,
        CancellationToken ct = default)
    {
        // Paging here is zero-based while the API counts pages from 1, so Page 0 is sent as page=1
        // and Page 2 as page=3. Invariant culture keeps the number free of locale-specific
        // formatting.
        var query = new List<KeyValuePair<string, string?>>
        {
            new("page", (paging.Page + 1).ToString(System.Globalization.CultureInfo.InvariantCulture)),
            new("page_size", paging.PageSize > 0 ? paging.PageSize.ToString(System.Globalization.CultureInfo.InvariantCulture) : null)
        };

        // The property name is fixed, so the paging query is the only part of the route that
        // changes.
        return GetListAsync<GlobalPropertySyncDto>(
            $"global-properties{BuildQuery(query)}",
            ct);
    }

    /// <summary>
    /// DELETE /api/v1/global-properties/{wpId} - Supprime une propriété globale
    /// </summary>
    public Task<IValueResult<DeleteResultDto>> DeleteTermAsync(long termWpId, CancellationToken ct = default)
    {
        // termWpId goes into the path as is, with no check that it is positive.
        return DeleteAsync<DeleteResultDto>($"global-properties/{termWpId}", ct);
    }
}
