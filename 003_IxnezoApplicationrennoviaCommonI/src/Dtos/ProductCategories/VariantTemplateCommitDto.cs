using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;

/// <summary>The shop's answer to a variant-template commit.</summary>
public class VariantTemplateCommitDto : IDto
{
    public int Applied { get; set; }
}
