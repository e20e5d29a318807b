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
    /// Repository for SyncState entity
    /// </summary>
    public class SyncStateRepository : EntityRepository<SyncState>, ISyncStateRepository
    {
        /// <summary>
        /// States are looked up by session and status, and they are the link the transient filter
        /// in SyncedEntityRepository uses.
        /// </summary>
        public SyncStateRepository(RennoViaDbContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Create new SyncState entity instance
        /// </summary>
        public override SyncState New()
        {
            return new SyncState { SessionId = 0, Status = SyncStatus.Running };
        }

        #region IEntityRepository<ISyncState> explicit implementations

        /// <summary>
        /// These members forward to the typed members.
        /// </summary>
        ISyncState IEntityRepository<ISyncState>.New()
        {
            return New();
        }

        ISyncState IEntityRepository<ISyncState>.Get(long id)
        {
            return Get(id);
        }

        IQueryable<ISyncState> IEntityRepository<ISyncState>.GetMore(IEnumerable<long> ids, Paging paging, bool includeTransient)
        {
            return GetMore(ids, paging, includeTransient);
        }

        IQueryable<ISyncState> IEntityRepository<ISyncState>.Query(Paging paging, bool includeTransient)
        {
            return Query(paging, includeTransient);
        }

        void IEntityRepository<ISyncState>.Update(ISyncState entity)
        {
            // The casts throw InvalidCastException when given an ISyncState that is not a
            // SyncState.
            Update((SyncState)entity);
        }

        void IEntityRepository<ISyncState>.Delete(ISyncState entity)
        {
            Delete((SyncState)entity);
        }

        #endregion

        /// <summary>
        /// Get states by session ID
        /// </summary>
        public IQueryable<ISyncState> GetBySession(long sessionId)
        {
            // Returns every state for the session regardless of its SyncType, without paging. An
            // unknown session id gives an empty result.
            return _dbSet.Where(s => s.SessionId == sessionId);
        }

        /// <summary>
        /// Get states by status
        /// </summary>
        public IQueryable<ISyncState> GetByStatus(SyncStatus status)
        {
            // This status lookup is not paged either.
            return _dbSet.Where(s => s.Status == status);
        }
    }
}
