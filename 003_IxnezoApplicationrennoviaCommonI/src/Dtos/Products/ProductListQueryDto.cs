/*
 * Optional filters for IProductClient.GetAsync: SyncedSince and TrashedSince, each nullable.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Products;

/// <summary>Filters of a product list.</summary>
public class ProductListQueryDto : IDto
{
    public DateTime? SyncedSince { get; set; }
    public DateTime? TrashedSince { get; set; }
}
