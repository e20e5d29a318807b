using System.Globalization;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Sync;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>
/// Read-only client for searching the shop sync log.
/// </summary>
public class SyncLogClient(
    HttpClient httpClient,
    JsonSerializerOptions jsonOptions,
    IRetryPolicy retryPolicy,
    ILogger<SyncLogClient> logger)
    : BaseRestClient(httpClient, jsonOptions, retryPolicy, logger), ISyncLogClient
{
    public Task<IValuesResult<SyncLogEntryDto>> QueryAsync(
        SyncLogQueryDto query,
        IPaging paging,
        CancellationToken ct = default)
    {
        // Each filter left null on the query is passed as null to BuildQuery. Ids are formatted
        // with the invariant culture so that group separators never appear.
        var parameters = new List<KeyValuePair<string, string?>>
        {
            new("page", (paging.Page + 1).ToString(CultureInfo.InvariantCulture)),
            new("page_size", paging.PageSize > 0 ? paging.PageSize.ToString(CultureInfo.InvariantCulture) : null),
            new("entity_type", query.EntityType),
            new("action", query.Action),
            new("level", query.Level),
            new("session_id", query.SessionId?.ToString(CultureInfo.InvariantCulture)),
            new("api_key_id", query.ApiKeyId?.ToString(CultureInfo.InvariantCulture)),
            new("pmnf_id", query.PmnfId?.ToString(CultureInfo.InvariantCulture)),
            new("wp_id", query.WpId?.ToString(CultureInfo.InvariantCulture)),
            new("since", query.Since?.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture)),
            new("until", query.Until?.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture)),
            new("search", query.Search)
        };

        // Results are paged like the product lists, with page starting at 1 on the wire.
        return GetListAsync<SyncLogEntryDto>($"sync-log{BuildQuery(parameters)}", ct);
    }
}
