#region

using System.Collections.Generic;
using System.Linq;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

#endregion

namespace Ixnezo.Application.rennovia.Common.Data.Repositories
{
    /// <summary>
    /// Repository for SyncSession entity
    /// </summary>
    public class SyncSessionRepository : EntityRepository<SyncSession>, ISyncSessionRepository
    {
        /// <summary>
        /// Sessions are not SyncedEntity, so this repository uses the base delete and read
        /// behaviour rather than soft delete.
        /// </summary>
        public SyncSessionRepository(RennoViaDbContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Create new SyncSession entity instance
        /// </summary>
        public override SyncSession New()
        {
            return new SyncSession { Status = SyncStatus.Running, SyncType = SyncType.Incremental, SyncDirection = SyncDirection.None };
        }

        #region IEntityRepository<ISyncSession> explicit implementations

        /// <summary>
        /// The explicit interface members forward to the typed members, so callers of the interface
        /// get the same behaviour.
        /// </summary>
        ISyncSession IEntityRepository<ISyncSession>.New()
        {
            return New();
        }

        ISyncSession IEntityRepository<ISyncSession>.Get(long id)
        {
            return Get(id);
        }

        IQueryable<ISyncSession> IEntityRepository<ISyncSession>.GetMore(IEnumerable<long> ids, Paging paging, bool includeTransient)
        {
            return GetMore(ids, paging, includeTransient);
        }

        IQueryable<ISyncSession> IEntityRepository<ISyncSession>.Query(Paging paging, bool includeTransient)
        {
            return Query(paging, includeTransient);
        }

        void IEntityRepository<ISyncSession>.Update(ISyncSession entity)
        {
            // The casts throw InvalidCastException when given an ISyncSession that is not a
            // SyncSession.
            Update((SyncSession)entity);
        }

        void IEntityRepository<ISyncSession>.Delete(ISyncSession entity)
        {
            Delete((SyncSession)entity);
        }

        #endregion

        /// <summary>
        /// Get sessions by status
        /// </summary>
        public IQueryable<ISyncSession> GetByStatus(SyncStatus status)
        {
            // The by-status, by-type and by-direction lookups return every matching session
            // without paging, and the result stays unexecuted until enumerated.
            return _dbSet.Where(s => s.Status == status);
        }

        /// <summary>
        /// Get sessions by type
        /// </summary>
        public IQueryable<ISyncSession> GetByType(SyncType syncType)
        {
            return _dbSet.Where(s => s.SyncType == syncType);
        }

        /// <summary>
        /// Get sessions by direction
        /// </summary>
        public IQueryable<ISyncSession> GetByDirection(SyncDirection direction)
        {
            return _dbSet.Where(s => s.SyncDirection == direction);
        }

        /// <summary>
        /// Get latest session
        /// </summary>
        public ISyncSession GetLatest()
        {
            // Returns null when no sessions exist. If two sessions share the same Created value,
            // which one is returned is not defined.
            return _dbSet.OrderByDescending(s => s.Created).FirstOrDefault();
        }
    }
}
