/*
 * Fetches every product attribute with its terms in one unpaged call; reached as
 * IShopSyncClient.ProductAttributes.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductAttributes;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

/// <summary>The shop's product attributes with their terms.</summary>
public interface IProductAttributeClient
{
    Task<IValuesResult<ProductAttributeDto>> GetAllAsync(CancellationToken ct = default);
}
