using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>
/// Client pour le endpoint /api/v1/product-categories/{wpId}/mandatory-products
/// </summary>
public class MandatoryProductClient : BaseRestClient, IMandatoryProductClient
{

    public MandatoryProductClient(
        HttpClient httpClient,
        JsonSerializerOptions jsonOptions,
        IRetryPolicy retryPolicy,
        ILogger<MandatoryProductClient> logger)
        : base(httpClient, jsonOptions, retryPolicy, logger)
    {
    }

    /// <summary>
    /// GET /api/v1/product-categories/{wpId}/mandatory-products
    /// </summary>
    public Task<IValuesResult<MandatoryProductDto>> GetAsync(
        long categoryWpId,
        CancellationToken ct = default)
    {
        // The category id is the only thing that varies, and it sits in the path. This endpoint
        // takes no paging arguments.
        return GetListAsync<MandatoryProductDto>(
            $"product-categories/{categoryWpId}/mandatory-products",
            ct);
    }

    /// <summary>
    /// PUT /api/v1/product-categories/{wpId}/mandatory-products - Full Replace
    /// </summary>
    public Task<IValueResult<MandatoryProductReplaceResultDto>> ReplaceAsync(
        long categoryWpId,
        IEnumerable<MandatoryProductDto> items,
        CancellationToken ct = default)
    {
        // ToList enumerates the items once, before the request is built. A lazy sequence is
        // therefore read exactly once, even if the PUT is retried. Because the PUT fully replaces
        // the list, the request holds the whole set for the category, not just the changes.
        var request = new MandatoryProductReplaceRequestDto
        {
            Items = items.ToList()
        };

        // The request DTO is the body type and the replace-result DTO is the response type.
        // Swapping the type arguments would change what gets serialized.
        return PutAsync<MandatoryProductReplaceResultDto, MandatoryProductReplaceRequestDto>(
            $"product-categories/{categoryWpId}/mandatory-products",
            request,
            ct);
    }
}
