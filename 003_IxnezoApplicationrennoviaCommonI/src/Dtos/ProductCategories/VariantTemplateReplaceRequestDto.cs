using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;

/// <summary>The rows that replace a category's variant template.</summary>
public class VariantTemplateReplaceRequestDto : IDto
{
    public List<VariantTemplateRowDto> Items { get; set; } = new();
}
