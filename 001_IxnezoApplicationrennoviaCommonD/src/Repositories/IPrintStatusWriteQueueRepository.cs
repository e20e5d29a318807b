using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

/// <summary>
/// DB-backed repository over the PrintStatusWriteQueue table — see
/// IPrintStatusWriteQueueRow and SqlPrintStatusWriteQueueRepository for
/// the contract. Standalone interface; separate from IEntityRepository
/// because the queue has no soft-delete and a different column shape.
/// </summary>
public interface IPrintStatusWriteQueueRepository
{
    /// <summary>Insert a row in Pending state. Returns the assigned key.</summary>
    long Add(IPrintStatusWriteQueueRow row);

    /// <summary>Persist a state transition / attempt count / error.</summary>
    void Update(IPrintStatusWriteQueueRow row);

    /// <summary>Single-row read, or null if the row no longer exists.</summary>
    IPrintStatusWriteQueueRow? Get(long id);

    /// <summary>
    /// Up to <paramref name="limit"/> rows in the given state, oldest by
    /// Enqueued first. Read-only — no advisory locking. The MVP runs
    /// exactly one drain worker per Pp/Ln pair.
    /// </summary>
    IReadOnlyList<IPrintStatusWriteQueueRow> GetByState(
        PrintStatusWriteQueueState state,
        int limit = 50);

    /// <summary>
    /// Counts by state — feeds the diagnostics tile + the queue-depth
    /// counter in the propagation-service log line. Cheap aggregate.
    /// </summary>
    IDictionary<PrintStatusWriteQueueState, int> CountByState();

    /// <summary>
    /// Latest enqueued row per OrderItem, cancelled rows aside, when its
    /// target matches the given state, whether or not it has been sent.
    /// Used by the in-print queue to list the items whose latest status
    /// row is in print.
    /// </summary>
    IReadOnlyList<IPrintStatusWriteQueueRow> GetLatestByItemForStatus(
        PrintStatusEnum target);

    /// <summary>
    /// All pending rows for one OrderItem, oldest first. Optimistic-
    /// overlay lookup when the editor wants the queue's current value
    /// for an item.
    /// </summary>
    IReadOnlyList<IPrintStatusWriteQueueRow> GetPendingForItem(
        long orderItemId);
}
