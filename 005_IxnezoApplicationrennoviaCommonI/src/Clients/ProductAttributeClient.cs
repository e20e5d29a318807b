/*
 * Reads the shop's product attributes through the shared REST base client. One unpaged call
 * returns every attribute together with its terms.
 */
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductAttributes;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>
/// Read-only client for the shop's product attributes; one unpaged call returns every attribute
/// with its terms.
/// </summary>
public class ProductAttributeClient(
    HttpClient httpClient,
    JsonSerializerOptions jsonOptions,
    IRetryPolicy retryPolicy,
    ILogger<ProductAttributeClient> logger)
    : BaseRestClient(httpClient, jsonOptions, retryPolicy, logger), IProductAttributeClient
{
    /// <summary>
    /// Issues a GET to "product-attributes" through GetListAsync, with no paging or query
    /// parameters.
    /// </summary>
    public Task<IValuesResult<ProductAttributeDto>> GetAllAsync(CancellationToken ct = default)
        => GetListAsync<ProductAttributeDto>("product-attributes", ct);
}
