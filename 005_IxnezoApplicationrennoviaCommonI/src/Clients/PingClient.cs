using System.Text.Json;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Health;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>
/// Health probe of the shop API; a success also tells the API version, site and provider.
/// </summary>
public class PingClient(
    HttpClient httpClient,
    JsonSerializerOptions jsonOptions,
    IRetryPolicy retryPolicy,
    ILogger<PingClient> logger)
    : BaseRestClient(httpClient, jsonOptions, retryPolicy, logger), IPingClient
{
    public Task<IValueResult<PingDto>> PingAsync(CancellationToken ct = default)
        => GetAsync<PingDto>("health", ct);
}
