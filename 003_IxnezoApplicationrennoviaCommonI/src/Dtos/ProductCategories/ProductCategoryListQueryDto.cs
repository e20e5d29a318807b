/*
 * Optional filters for IProductCategoryClient.GetAsync; IncludeDeleted is false unless set.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;

/// <summary>Filters of a product-category list.</summary>
public class ProductCategoryListQueryDto : IDto
{
    public DateTime? SyncedSince { get; set; }
    public bool IncludeDeleted { get; set; }
}
