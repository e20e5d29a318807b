using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;

public class ProductCategoryDto : IDto
{
    public long Id { get; set; }
    public DateTime Created { get; set; }
    public DateTime? Changed { get; set; }
    public string? ExtRef { get; set; }
    public DateTime? LastSynced { get; set; }
    public long SyncStateId { get; set; }
    public int SyncVersion { get; set; }
    /// <summary>
    /// Nullable here, unlike ProductDto and OrderItemDto, where ThumbMediaId is required.
    /// </summary>
    public long? ThumbMediaId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Code { get; set; } = string.Empty;
    public string? SKUPrefix { get; set; }
    public string? SKUPostfix { get; set; }
    public string? ShortDescription { get; set; }
    public string? Description { get; set; }
    public ProtectionLevel ProtectionLevel { get; set; }
    public ProtectionMethods ProtectionMethods { get; set; }
    public string? ProtectionValue { get; set; }
    public VisualStyle VisualStyle { get; set; }
    /// <summary>
    /// Nullable, so a category may have no end date.
    /// </summary>
    public DateTime? EndOfCampaign { get; set; }
    /// <summary>
    /// Null and an empty sequence are distinct states, so check for null before enumerating.
    /// </summary>
    public IEnumerable<MandatoryProductDto>? MandatoryProducts { get; set; }
    public bool Transient { get; set; }
}
