using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;

/// <summary>The rows that replace a category's mandatory products.</summary>
public class MandatoryProductReplaceRequestDto : IDto
{
    public List<MandatoryProductDto> Items { get; set; } = new();
}
