using System.Globalization;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Products;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>
/// REST client for shop products; wpId values are the shop-side identifiers placed in the resource
/// path.
/// </summary>
public class ProductClient(
    HttpClient httpClient,
    JsonSerializerOptions jsonOptions,
    IRetryPolicy retryPolicy,
    ILogger<ProductClient> logger)
    : BaseRestClient(httpClient, jsonOptions, retryPolicy, logger), IProductClient
{
    public Task<IValuesResult<ProductSyncDto>> GetAsync(
        IPaging paging,
        ProductListQueryDto? query = null,
        CancellationToken ct = default)
    {
        // Page is shifted by one because IPaging counts from zero. A PageSize of zero or less
        // gives null, so no page size is sent.
        var parameters = new List<KeyValuePair<string, string?>>
        {
            new("page", (paging.Page + 1).ToString(CultureInfo.InvariantCulture)),
            new("page_size", paging.PageSize > 0 ? paging.PageSize.ToString(CultureInfo.InvariantCulture) : null),
            new("synced_since", query?.SyncedSince?.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture)),
            new("trashed_since", query?.TrashedSince?.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture))
        };

        // synced_since and trashed_since are both converted to UTC in "o" format; when a date is
        // absent its value is null.
        return GetListAsync<ProductSyncDto>($"products{BuildQuery(parameters)}", ct);
    }

    public Task<IValueResult<ProductSyncDto>> GetByIdAsync(long wpId, CancellationToken ct = default)
        => GetAsync<ProductSyncDto>($"products/{wpId}", ct);

    public Task<IValueResult<ProductSyncDto>> CreateAsync(ProductSyncDto product, CancellationToken ct = default)
        => PostAsync<ProductSyncDto, ProductSyncDto>("products", product, ct);

    public Task<IValueResult<ProductSyncDto>> UpdateAsync(long wpId, ProductSyncDto product, CancellationToken ct = default)
        => PutAsync<ProductSyncDto, ProductSyncDto>($"products/{wpId}", product, ct);

    /// <summary>
    /// This calls the inherited generic DeleteAsync, not itself, because its type argument and
    /// single path argument pick the base overload.
    /// </summary>
    public Task<IValueResult<DeleteResultDto>> DeleteAsync(long wpId, CancellationToken ct = default)
        => DeleteAsync<DeleteResultDto>($"products/{wpId}", ct);
}
