/*
 * Sync bookkeeping fields: an external reference, the last sync time, a sync state link, a version
 * and a deleted flag.
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base
{
    public interface ISyncedEntity
    {
        string? ExtRef { get; set; }
        DateTime? LastSynced { get; set; }
        long SyncStateId { get; set; }
        int SyncVersion { get; set; }
        bool Deleted { get; set; }
    }
}
