namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;

/// <summary>
/// Inherits every PropertyDto field and the IDto contract, and adds only the category link and a
/// price.
/// </summary>
public class ProductCategoryPropertyDto : PropertyDto
{
    public long ProductCategoryId { get; set; }
    public decimal Price { get; set; }
}
