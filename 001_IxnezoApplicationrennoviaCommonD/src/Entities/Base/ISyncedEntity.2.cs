namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

/// <summary>
/// ExtRef ties a local row to its record in the shop; Deleted is a soft delete kept so the removal
/// can be synced.
/// </summary>
public interface ISyncedEntity
{
    // Identity and versioning metadata for cross-database sync
    string ExtRef { get; set; }
    DateTime? LastSynced { get; set; }
    long SyncStateId { get; set; }
    /// <summary>
    /// Version counter for this entity's sync.
    /// </summary>
    int SyncVersion { get; set; }
    bool Deleted { get; set; }
}
