using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using IShopSyncCursor = Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.IShopSyncCursor;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories;

/// <summary>
/// Stores one cursor per entity type and sync direction, recording the last synced time and
/// session.
/// </summary>
public class ShopSyncCursorRepository : EntityRepository<ShopSyncCursor>, IShopSyncCursorRepository
{
    public ShopSyncCursorRepository(RennoViaDbContext context) : base(context)
    {
    }

    public override ShopSyncCursor New() => new() { EntityType = string.Empty, Direction = SyncDirection.None };

    IShopSyncCursor IEntityRepository<IShopSyncCursor>.New() => New();

    IShopSyncCursor? IEntityRepository<IShopSyncCursor>.Get(long id) => Get(id);

    IQueryable<IShopSyncCursor> IEntityRepository<IShopSyncCursor>.GetMore(IEnumerable<long> ids, Paging paging, bool includeTransient)
        => GetMore(ids, paging, includeTransient);

    IQueryable<IShopSyncCursor> IEntityRepository<IShopSyncCursor>.Query(Paging paging, bool includeTransient)
        => Query(paging, includeTransient);

    void IEntityRepository<IShopSyncCursor>.Update(IShopSyncCursor entity) => Update((ShopSyncCursor)entity);

    void IEntityRepository<IShopSyncCursor>.Delete(IShopSyncCursor entity) => Delete((ShopSyncCursor)entity);

    /// <summary>
    /// Returns null when no sync has been recorded yet for this type and direction.
    /// </summary>
    public IShopSyncCursor? GetCursor(string entityType, SyncDirection direction)
        => _dbSet.FirstOrDefault(c => c.EntityType == entityType && c.Direction == direction);

    /// <summary>
    /// Upsert: creates the cursor on first use, otherwise overwrites it. Null arguments clear the
    /// stored time or session rather than keeping the old value.
    /// </summary>
    public void SetCursor(string entityType, SyncDirection direction, DateTime? lastSynced, long? lastSessionId)
    {
        var cursor = _dbSet.FirstOrDefault(c => c.EntityType == entityType && c.Direction == direction);
        // Two concurrent callers can both see no cursor and each insert one; later lookups then
        // return whichever FirstOrDefault finds first.
        if (cursor == null)
        {
            cursor = new ShopSyncCursor
            {
                EntityType = entityType,
                Direction = direction,
                LastSynced = lastSynced,
                LastSessionId = lastSessionId,
                Created = DateTime.UtcNow
            };
            _dbSet.Add(cursor);
        }
        else
        {
            cursor.LastSynced = lastSynced;
            cursor.LastSessionId = lastSessionId;
            cursor.Changed = DateTime.UtcNow;
        }

        // Saves immediately, which also commits any other pending changes tracked by the shared
        // context.
        _context.SaveChanges();
    }
}
