using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;

public class OrderItemDto : IDto
{
    public long Id { get; set; }
    public DateTime Created { get; set; }
    public DateTime? Changed { get; set; }
    public string? ExtRef { get; set; }
    public DateTime? LastSynced { get; set; }
    public long SyncStateId { get; set; }
    public int SyncVersion { get; set; }
    public long? OrderId { get; set; }
    public long? ProductId { get; set; }
    public long? ProductCategoryId { get; set; }
    public long? OriginPropertyId { get; set; }
    /// <summary>
    /// ThumbMediaId is non-nullable, so an item always carries a value (0 when unset), while
    /// RawMediaId may be null.
    /// </summary>
    public long ThumbMediaId { get; set; }
    public long? RawMediaId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Code { get; set; } = string.Empty;
    public string? SKU { get; set; }
    public decimal Price { get; set; }
    /// <summary>
    /// Uses the same PrintStatusEnum type as IPrintStatusWriteQueueRow.TargetStatus.
    /// </summary>
    public PrintStatusEnum PrintStatus { get; set; }
    public string? Format { get; set; }
    public bool Transient { get; set; }
}
