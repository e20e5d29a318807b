using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

/// <summary>
/// PrintPageService-side repo for the shipment queue buffer.
/// Backed by PrepagingShop/_DataBase/PrintPageService.db (NEW file —
/// app-state, separate from Production's PrintProfiles.db).
/// </summary>
public interface IKioskShipmentRepository
{
    /// <summary>Insert a new shipment row. Returns the new Id.</summary>
    long Add(IKioskShipment shipment);

    /// <summary>
    /// Persist a shipment-level update (state transition, counters,
    /// error string, retry bookkeeping).
    /// </summary>
    void Update(IKioskShipment shipment);

    /// <summary>Single-row fetch by Pk.</summary>
    IKioskShipment? Get(long id);

    /// <summary>Single-row fetch by aggregation key. Used for idempotency check.</summary>
    IKioskShipment? GetByAggKey(string aggregationKey);

    /// <summary>All shipments matching the given status set, paged.</summary>
    IReadOnlyList<IKioskShipment> GetByStatus(IReadOnlyList<KioskShipmentStatus> states, IPaging paging);

    /// <summary>
    /// Distinct aggregation keys for confirmed shipments whose Ship dir has been
    /// idle for &gt;= olderThanDays — purge candidates for the host's retention sweep.
    /// DeletedAt is unusable here (PurgeConfirmedBatchAsync only flips IsPurged and
    /// keeps the row as an audit trail), so eligibility is keyed off posted photos'
    /// PostUploadedAt — the same signal gradual removal / retention already trust.
    /// </summary>
    IReadOnlyList<IKioskShipment> GetPurgeCandidates(int olderThanDays, IPaging paging);

    /// <summary>Count of Failed shipments not yet acknowledged by the operator. Drives the dashboard badge.</summary>
    int CountUnacknowledgedFailures();

    /// <summary>Failed shipments awaiting operator review, paged.</summary>
    IReadOnlyList<IKioskShipment> GetUnacknowledgedFailures(IPaging paging);
}
