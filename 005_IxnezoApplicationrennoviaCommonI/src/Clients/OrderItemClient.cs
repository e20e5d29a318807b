using System.Text.Json;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>
/// REST client for the items of one shop order: list them, or write an item's print status back.
/// </summary>
public class OrderItemClient(
    HttpClient httpClient,
    JsonSerializerOptions jsonOptions,
    IRetryPolicy retryPolicy,
    ILogger<OrderItemClient> logger)
    : BaseRestClient(httpClient, jsonOptions, retryPolicy, logger), IOrderItemClient
{
    public Task<IValuesResult<OrderItemSyncDto>> GetAsync(long orderWpId, string? status = null, CancellationToken ct = default)
        => GetListAsync<OrderItemSyncDto>(
            $"orders/{orderWpId}/items{BuildQuery(new List<KeyValuePair<string, string?>> { new("status", status) })}", ct);

    /// <summary>
    /// A PUT, so it is retried on a 5xx like the other updates; the If-Match header goes out only
    /// when a value is given.
    /// </summary>
    public Task<IValueResult<OrderItemSyncDto>> UpdateAsync(long orderWpId, long itemWpId, OrderItemUpdateDto update,
        string? ifMatch = null, CancellationToken ct = default)
        => SendValueAsync<OrderItemSyncDto>(HttpMethod.Put, $"orders/{orderWpId}/items/{itemWpId}",
            () => System.Net.Http.Json.JsonContent.Create(update, options: JsonOptions), true, ct,
            ifMatch is null ? null : [new("If-Match", ifMatch)]);
}
