/*
 * Reads global properties page by page and deletes a single term by its numeric id. Both methods
 * build a relative path and hand it to the shared REST base class, which sends the request and
 * wraps the outcome in a result object.
 */
using System.Globalization;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.GlobalProperties;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>HTTP client for global-property master-data management.</summary>
public class GlobalPropertyClient(
    HttpClient httpClient,
    System.Text.Json.JsonSerializerOptions jsonOptions,
    IRetryPolicy retryPolicy,
    Microsoft.Extensions.Logging.ILogger<GlobalPropertyClient> logger)
    : BaseRestClient(httpClient, jsonOptions, retryPolicy, logger), IGlobalPropertyClient
{
    /// <inheritdoc />
    public Task<IValuesResult<GlobalPropertySyncDto>> GetAsync(IPaging paging, CancellationToken ct = default)
    {
        // The page index is sent one higher than given, so a Page of 0 goes out as page=1.
        // page_size is null whenever PageSize is zero or negative, and both numbers use invariant
        // culture so their digits never follow a local format.
        var query = BuildQuery(new List<KeyValuePair<string, string?>>
        {
            new("page", (paging.Page + 1).ToString(CultureInfo.InvariantCulture)),
            new("page_size", paging.PageSize > 0 ? paging.PageSize.ToString(CultureInfo.InvariantCulture) : null),
        });
        return GetListAsync<GlobalPropertySyncDto>($"global-properties{query}", ct);
    }

    /// <inheritdoc />
    public Task<IValueResult<DeleteResultDto>> DeleteTermAsync(long termWpId, CancellationToken ct = default)
        => DeleteAsync<DeleteResultDto>($"global-properties/{termWpId}", ct);
}
