using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductAttributes;

/// <summary>One term of a product attribute.</summary>
public class ProductAttributeTermDto : IDto
{
    public string? Slug { get; set; }
    public string? Name { get; set; }
}
