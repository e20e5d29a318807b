/*
 * Defines the sync-history records: one ISyncSession per sync run, and ISyncState rows under it,
 * one per meta row applied, each with its own status and error text. A session's Status starts at
 * Running (0) by default and ends as Completed, Failed, Cancelled or PartialSuccess.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

/// <summary>
/// One row per LocalSync invocation. Written by
/// SqlIxnezoSyncMetaDataRepository (via ISyncSessionStore) — the
/// meta-data database is the singular source of truth for sync history,
/// same DB that backs ShopSyncCursor. Stamps friendly Original/Allowed
/// record counts. Front.Pages renders these as the Sync log table.
/// </summary>
public interface ISyncSession : IIdEntity, IBaseEntity, ITrackedEntity
{
    SyncStatus Status { get; set; }
    /// <summary>
    /// SyncType and SyncDirection record the kind and direction of the run. Both default to their 0
    /// members, Incremental and None.
    /// </summary>
    SyncType SyncType { get; set; }
    SyncDirection SyncDirection { get; set; }

    /// <summary>
    /// Operator-readable failure reason? Set when Status == Failed —
    /// carries the exception's message so the UI doesn't have to anchor
    /// to the local log file. Null/empty on success. Up to ~2000 chars
    /// (column type: TEXT).
    /// </summary>
    string? ErrorMessage { get; set; }

    /// <summary>
    /// FK back to the Shop-side OrderSyncSession that triggered this run
    /// (typically via "Sync now" on the Shop dashboard). Plain integer
    /// (no foreign-key enforcement to the gateway DB) since the meta DB
    /// and the gateway DB live in different files. Null for production-
    /// internal syncs, scheduled syncs, webhook syncs, and CLI-triggered
    /// runs. Persisted on the row's original insert and embedded into the
    /// encrypted blob (so Shop's SqlSyncStateRepository can pick it up
    /// across the network without a second roundtrip).
    /// </summary>
    string? RemoteSessionRef { get; set; }
}

/// <summary>
/// Per-meta-entity progress record. One row per ISyncedEntity meta row
/// in the sync blob; LocalSync inserts a SyncState row before applying
/// each meta row, updates Status on success/failure.
/// </summary>
public interface ISyncState : IIdEntity, IBaseEntity, ITrackedEntity
{
    /// <summary>
    /// A plain long with no navigation member, so finding the owning session takes a separate
    /// lookup by this value.
    /// </summary>
    long SessionId { get; set; }
    /// <summary>
    /// Uses the same SyncStatus values as the session, so a single step can also be PartialSuccess.
    /// </summary>
    SyncStatus Status { get; set; }

    /// <summary>
    /// Operator-readable failure reason? Capped at varchar(1000) — set
    /// alongside Status. Null on Running / Completed / Cancelled rows.
    /// </summary>
    string? ErrorMessage { get; set; }
}
