using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

/// <summary>
/// Per-entity-type watermark for the §6.6 Shop financial-snapshot sync.
/// One row per EntityType (e.g. "Order"), holding the most recent
/// ToLocalSyncedOn cursor the puller has acknowledged through
/// /api/shop/orders/since. Next /since request passes this value as
/// `since=` so the server returns only newer rows. Lets a Shop-only
/// deployment pull its financial history without having to replay the
/// full Production sync log every cycle. Sync-only table — never
/// edited manually.
/// </summary>
public interface IShopSyncCursor : IIdEntity, IBaseEntity, ITrackedEntity
{
    /// <summary>Logical entity name this cursor is for ("Order"). Unique.</summary>
    string EntityType { get; set; }

    /// <summary>Drives which columns we read/write during apply.</summary>
    SyncDirection Direction { get; set; }

    /// <summary>Server-stamped ToLocalSyncedOn datetime of the last applied row. Null when never pulled.</summary>
    DateTime? LastSynced { get; set; }

    /// <summary>Server-side SyncMetaData.Id of the last applied row, kept for forensics. Null until first apply.</summary>
    long? LastSessionId { get; set; }
}
