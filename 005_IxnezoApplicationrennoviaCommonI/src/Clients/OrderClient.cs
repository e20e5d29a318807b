using System.Globalization;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Orders;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>
/// Read-only REST client for shop orders, paged and optionally filtered by status and by a
/// modified-since moment.
/// </summary>
public class OrderClient(
    HttpClient httpClient,
    JsonSerializerOptions jsonOptions,
    IRetryPolicy retryPolicy,
    ILogger<OrderClient> logger)
    : BaseRestClient(httpClient, jsonOptions, retryPolicy, logger), IOrderClient
{
    public Task<IValuesResult<OrderSyncDto>> GetAsync(
        IPaging paging,
        OrderListQueryDto? query = null,
        CancellationToken ct = default)
    {
        // Page is sent one higher than given, like the other list clients; since goes out as UTC
        // in round-trip "o" format.
        var parameters = new List<KeyValuePair<string, string?>>
        {
            new("page", (paging.Page + 1).ToString(CultureInfo.InvariantCulture)),
            new("page_size", paging.PageSize > 0 ? paging.PageSize.ToString(CultureInfo.InvariantCulture) : null),
            new("status", query?.Status),
            new("since", query?.Since?.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture))
        };

        return GetListAsync<OrderSyncDto>($"orders{BuildQuery(parameters)}", ct);
    }
}
