/*
 * Reads and replaces the mandatory products of one product category, named by the category's shop
 * id; reached as IShopSyncClient.MandatoryProducts.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

/// <summary>The mandatory products of a category, keyed by its shop id.</summary>
public interface IMandatoryProductClient
{
    Task<IValuesResult<MandatoryProductDto>> GetAsync(long categoryWpId, CancellationToken ct = default);

    /// <summary>
    /// Takes any IEnumerable of rows, while MandatoryProductReplaceRequestDto holds them as a List.
    /// </summary>
    Task<IValueResult<MandatoryProductReplaceResultDto>> ReplaceAsync(long categoryWpId,
        IEnumerable<MandatoryProductDto> items, CancellationToken ct = default);
}
