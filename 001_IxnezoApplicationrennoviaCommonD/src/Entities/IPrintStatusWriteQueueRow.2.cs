using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

public interface IPrintStatusWriteQueueRow : IIdEntity, IBaseEntity, ITrackedEntity
{
    long OrderItemId { get; set; }
    /// <summary>
    /// OrderWpId and ItemWpId are non-nullable, so every row must carry both alongside OrderItemId.
    /// </summary>
    long OrderWpId { get; set; }
    long ItemWpId { get; set; }
    PrintStatusEnum TargetStatus { get; set; }
    string Source { get; set; }
    DateTime Enqueued { get; set; }
    int Attempts { get; set; }
    /// <summary>
    /// Nullable, so a row may have no recorded error.
    /// </summary>
    string? LastError { get; set; }
    PrintStatusWriteQueueState State { get; set; }
}
