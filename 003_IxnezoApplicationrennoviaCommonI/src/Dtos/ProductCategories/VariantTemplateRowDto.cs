using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;

/// <summary>One row of a category's variant template.</summary>
public class VariantTemplateRowDto : IDto
{
}
