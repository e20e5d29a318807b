/*
 * One attribute as IProductAttributeClient.GetAllAsync returns it, with its terms nested inline.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductAttributes;

/// <summary>A product attribute (taxonomy) with its terms.</summary>
public class ProductAttributeDto : IDto
{
    public string Taxonomy { get; set; } = string.Empty;
    public string? Name { get; set; }
    public string? Slug { get; set; }
    /// <summary>
    /// Starts as an empty list rather than null.
    /// </summary>
    public List<ProductAttributeTermDto> Terms { get; set; } = new();
}
