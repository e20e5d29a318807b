using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Products;

/// <summary>The shop's answer to a tree rebuild.</summary>
public class ProductTreeRebuildResultDto : IDto
{
}
