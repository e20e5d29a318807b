using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;

/// <summary>
/// Links a product to a product category together with an amount and a type.
/// </summary>
public class MandatoryProductDto : IDto
{
    public long ProductCategoryId { get; set; }
    public long ProductId { get; set; } 
    public int Amount { get; set; }
    public MandatoryProductType Type { get; set; }
    /// <summary>
    /// Defaults to false.
    /// </summary>
    public bool Transient { get; set; } = false;
}
