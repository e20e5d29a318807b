using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;

/// <summary>The shop's answer to a mandatory-product replace.</summary>
public class MandatoryProductReplaceResultDto : IDto
{
}
