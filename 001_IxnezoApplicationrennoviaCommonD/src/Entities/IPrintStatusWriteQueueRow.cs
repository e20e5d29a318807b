/*
 * Defines the row shape of a queue that buffers OrderItem print-status changes until a drain
 * worker applies them. A row goes in as Pending, and its State, Attempts and LastError change as
 * the row is processed.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

/// <summary>
/// One enqueued OrderItem printing-status change. Persisted by
/// SqlPrintStatusWriteQueueRepository in PrintProfiles.db. The
/// PrintStatusPropagationService (NetworkPool) drains rows and forwards
/// the change to the parent Order's PrintStatus + updates the OrderStat
/// counters. Spec: PRINTING_STATUS_SYNC_mvp.md §2.5.
/// </summary>
public interface IPrintStatusWriteQueueRow : IIdEntity, IBaseEntity, ITrackedEntity
{
    long OrderItemId { get; set; }
    // Denormalised so the propagation service can address the parent
    // Order without re-joining OrderItem.
    long OrderWpId { get; set; }
    // Denormalised for observability + diagnostics; the propagation
    // service only needs OrderItemId to drive the cascade.
    long ItemWpId { get; set; }
    PrintStatusEnum TargetStatus { get; set; }
    // 'OnPageElementStateChanged' for the page-editor flow,
    // 'BackgroundPositionChanged' for the background-drag flow.
    // Stored for audit / triage; the propagation service ignores it.
    string Source { get; set; }
    /// <summary>
    /// GetByState returns rows with the oldest Enqueued value first, so this field sets the drain
    /// order.
    /// </summary>
    DateTime Enqueued { get; set; }
    /// <summary>
    /// Defaults to 0 on a new row unless set.
    /// </summary>
    int Attempts { get; set; }
    /// <summary>
    /// Non-nullable, unlike the error fields on the sync rows.
    /// </summary>
    string LastError { get; set; }
    PrintStatusWriteQueueState State { get; set; }
}
