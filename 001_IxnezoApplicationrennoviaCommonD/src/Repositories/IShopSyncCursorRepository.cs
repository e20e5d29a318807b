using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

public interface IShopSyncCursorRepository : IEntityRepository<IShopSyncCursor>, IRepository
{
    /// <summary>
    /// Returns null when this entity type and direction has never been synced.
    /// </summary>
    IShopSyncCursor? GetCursor(string entityType, SyncDirection direction);
    /// <summary>
    /// Records sync progress for one entity type and direction.
    /// </summary>
    void SetCursor(string entityType, SyncDirection direction, DateTime? lastSynced, long? lastSessionId);
}
