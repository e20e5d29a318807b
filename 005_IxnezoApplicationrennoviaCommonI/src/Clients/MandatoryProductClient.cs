/*
 * Reads and replaces the mandatory products of one product category, both addressed by the
 * category id in the same path. Replacement is a PUT of the complete item list.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>HTTP client for per-category mandatory product management.</summary>
public class MandatoryProductClient(
    HttpClient httpClient,
    System.Text.Json.JsonSerializerOptions jsonOptions,
    IRetryPolicy retryPolicy,
    Microsoft.Extensions.Logging.ILogger<MandatoryProductClient> logger)
    : BaseRestClient(httpClient, jsonOptions, retryPolicy, logger), IMandatoryProductClient
{
    /// <inheritdoc />
    public Task<IValuesResult<MandatoryProductDto>> GetAsync(long categoryWpId, CancellationToken ct = default)
        => GetListAsync<MandatoryProductDto>($"product-categories/{categoryWpId}/mandatory-products", ct);

    /// <inheritdoc />
    public Task<IValueResult<MandatoryProductReplaceResultDto>> ReplaceAsync(
        long categoryWpId, IEnumerable<MandatoryProductDto> items, CancellationToken ct = default)
    {
        // The items are copied into a list once before sending, so a lazy sequence is evaluated a
        // single time. A null sequence throws ArgumentNullException here instead of reaching the
        // service.
        var request = new MandatoryProductReplaceRequestDto { Items = items.ToList() };
        return PutAsync<MandatoryProductReplaceResultDto, MandatoryProductReplaceRequestDto>(
            $"product-categories/{categoryWpId}/mandatory-products", request, ct);
    }
}
