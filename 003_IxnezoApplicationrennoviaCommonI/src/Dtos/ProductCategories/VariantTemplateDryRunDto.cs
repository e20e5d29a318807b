/*
 * PlanToken shares its name with the field of VariantTemplateApplyRequestDto; Summary starts as an
 * empty summary, not null.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;

/// <summary>The plan a variant-template dry run yields.</summary>
public class VariantTemplateDryRunDto : IDto
{
    public string PlanToken { get; set; } = string.Empty;
    public VariantTemplateDryRunSummaryDto Summary { get; set; } = new();
}
