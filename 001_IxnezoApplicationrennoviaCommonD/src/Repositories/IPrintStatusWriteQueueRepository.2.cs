using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

/// <summary>
/// Persistent worklist for per-item print_status writes back to the origin site.
/// </summary>
public interface IPrintStatusWriteQueueRepository
{
    // Add new queue row
    long Add(IPrintStatusWriteQueueRow row);

    // Update existing queue row
    void Update(IPrintStatusWriteQueueRow row);

    // Get queue row by its primary key
    IPrintStatusWriteQueueRow? Get(long id);

    // Get by any state with paging
    IReadOnlyList<IPrintStatusWriteQueueRow> GetByState(PrintStatusWriteQueueState state, int limit = 50);

    // Count by state for monitoring
    IDictionary<PrintStatusWriteQueueState, int> CountByState();

    // Get latest queued rows per order_item for a given target status
    IReadOnlyList<IPrintStatusWriteQueueRow> GetLatestByItemForStatus(PrintStatusEnum target);

    // Get any pending queue rows for a specific order_item
    IReadOnlyList<IPrintStatusWriteQueueRow> GetPendingForItem(long orderItemId);
}
