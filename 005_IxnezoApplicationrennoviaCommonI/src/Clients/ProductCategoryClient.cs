using System.Globalization;
using System.Text.Json;
using Microsoft.Extensions.Logging;

using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Products;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>
/// REST client for shop product categories; paths are relative, so they resolve against the base
/// address of the injected HttpClient.
/// </summary>
public class ProductCategoryClient(
    HttpClient httpClient,
    JsonSerializerOptions jsonOptions,
    IRetryPolicy retryPolicy,
    ILogger<ProductCategoryClient> logger)
    : BaseRestClient(httpClient, jsonOptions, retryPolicy, logger), IProductCategoryClient
{
    public Task<IValuesResult<ProductCategorySyncDto>> GetAsync(
        IPaging paging,
        ProductCategoryListQueryDto? query = null,
        CancellationToken ct = default)
    {
        // Paging is zero-based here and one-based on the wire, so Page 0 is sent as page=1. Null
        // values are handed to BuildQuery, and a PageSize of zero or less sends no page_size.
        var parameters = new List<KeyValuePair<string, string?>>
        {
            new("page", (paging.Page + 1).ToString(CultureInfo.InvariantCulture)),
            new("page_size", paging.PageSize > 0 ? paging.PageSize.ToString(CultureInfo.InvariantCulture) : null),
            new("synced_since", query?.SyncedSince?.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture)),
            new("include_deleted", query?.IncludeDeleted == true ? "1" : null)
        };

        // Dates go out as UTC round-trip "o" strings, so a local 10:00 at +02:00 becomes 08:00
        // with a Z suffix. include_deleted is sent as "1" only when it is true, otherwise it is
        // null.
        return GetListAsync<ProductCategorySyncDto>($"product-categories{BuildQuery(parameters)}", ct);
    }

    public Task<IValueResult<ProductCategorySyncDto>> GetByIdAsync(long wpId, CancellationToken ct = default)
        => GetAsync<ProductCategorySyncDto>($"product-categories/{wpId}", ct);

    public Task<IValueResult<ProductCategorySyncDto>> CreateAsync(ProductCategorySyncDto category, CancellationToken ct = default)
        => PostAsync<ProductCategorySyncDto, ProductCategorySyncDto>("product-categories", category, ct);

    public Task<IValueResult<ProductCategorySyncDto>> UpdateAsync(long wpId, ProductCategorySyncDto category, CancellationToken ct = default)
        => PutAsync<ProductCategorySyncDto, ProductCategorySyncDto>($"product-categories/{wpId}", category, ct);

    public Task<IValueResult<DeleteResultDto>> DeleteAsync(long wpId, CancellationToken ct = default)
        => DeleteAsync<DeleteResultDto>($"product-categories/{wpId}", ct);

    public Task<IValueResult<ProductTreeRebuildResultDto>> RebuildTreeAsync(IEnumerable<ProductTreeNodeDto> nodes, CancellationToken ct = default)
    {
        // The nodes are materialised once into a list wrapped in a "nodes" property, so a lazy
        // sequence is enumerated a single time before serialisation.
        var body = new { nodes = nodes.ToList() };
        // This call posts the whole tree at once and returns a rebuild result rather than the
        // category DTO.
        return PostAsync<ProductTreeRebuildResultDto, object>("product-categories/rebuild-tree", body, ct);
    }
}
