using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;

public class ProductDto : IDto
{
    public long Id { get; set; }
    public DateTime Created { get; set; }
    public DateTime? Changed { get; set; }
    public string? ExtRef { get; set; }
    public DateTime? LastSynced { get; set; }
    public long SyncStateId { get; set; }
    public int SyncVersion { get; set; }
    public long? ParentProductId { get; set; }
    public long? ProductCategoryId { get; set; }
    public long? OriginPropertyId { get; set; }
    /// <summary>
    /// OrderItemDto carries the same ProductCategoryId, OriginPropertyId, ThumbMediaId, RawMediaId,
    /// Name, Code, SKU and Price fields, with the same types.
    /// </summary>
    public long ThumbMediaId { get; set; }
    public long? RawMediaId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Code { get; set; } = string.Empty;
    public string? SKU { get; set; }
    public decimal Price { get; set; }
    public string? ShortDescription { get; set; }
    public string? Description { get; set; }
    public bool Transient { get; set; }
}
