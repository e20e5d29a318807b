using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;

/// <summary>A dry run (Commit false) or a commit of a variant-template plan.</summary>
public class VariantTemplateApplyRequestDto : IDto
{
    public bool Commit { get; set; }
    public string? PlanToken { get; set; }
    public List<string>? ProductExtRefs { get; set; }
}
