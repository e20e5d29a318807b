using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

public interface IOrderItem : IIdEntity, IBaseEntity, ITrackedEntity, ISyncedEntity
{
    /// <summary>
    /// Nullable, so an item may exist without an order.
    /// </summary>
    long? OrderId { get; set; }
    long? ProductId { get; set; }
    long? ProductCategoryId { get; set; }
    long? OriginPropertyId { get; set; }
    long ThumbMediaId { get; set; }
    long? RawMediaId { get; set; }
    string Name { get; set; }
    string Code { get; set; }
    string? SKU { get; set; }
    decimal Price { get; set; }
    /// <summary>
    /// Same enum as IPrintStatusWriteQueueRow.TargetStatus, so queued changes use the same status
    /// values.
    /// </summary>
    PrintStatusEnum PrintStatus { get; set; }
    string? Format { get; set; }
}
