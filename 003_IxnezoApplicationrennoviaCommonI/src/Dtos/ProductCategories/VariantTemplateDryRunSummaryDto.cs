/*
 * Four counts: products, and variations to add, update and remove; VariantTemplateCommitDto
 * reports Applied as a single count.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;

/// <summary>What a variant-template plan would change.</summary>
public class VariantTemplateDryRunSummaryDto : IDto
{
    public int Products { get; set; }
    public int VariationsAdd { get; set; }
    public int VariationsUpdate { get; set; }
    public int VariationsRemove { get; set; }
}
