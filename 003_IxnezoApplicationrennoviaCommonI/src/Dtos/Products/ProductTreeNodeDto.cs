using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Products;

/// <summary>One node of a product-category tree rebuild.</summary>
public class ProductTreeNodeDto : IDto
{
}
