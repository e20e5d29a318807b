#region

using System;
using System.Collections.Generic;
using System.Linq;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

#endregion

namespace Ixnezo.Application.rennovia.Common.Data.Repositories
{
    /// <summary>
    /// Base repository for synced entities with soft delete support
    /// </summary>
    public abstract class SyncedEntityRepository<TEntity> : EntityRepository<TEntity>
        where TEntity : SyncedEntity
    {
        /// <summary>
        /// Entities here carry a Deleted flag and a SyncStateId; reads hide deleted rows and,
        /// unless asked, rows tied to transient sync sessions.
        /// </summary>
        protected SyncedEntityRepository(RennoViaDbContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Apply filter to exclude transient records from query
        /// </summary>
        protected IQueryable<TEntity> ApplyTransientFilter(IQueryable<TEntity> query, bool includeTransient)
        {
            // The subquery is composed into the outer query rather than materialized, so EF Core
            // sends a single SQL statement with a NOT IN over the joined state IDs.
            if (!includeTransient)
            {
                // Get transient state IDs
                var transientStateIds = GetTransientSyncStateIds();

                // Filter out records with transient sync states
                query = query.Where(e => !transientStateIds.Contains(e.SyncStateId));
            }

            return query;
        }

        /// <summary>
        /// Get IDs of SyncState records that are in TRANSIENT sessions (in-progress)
        /// </summary>
        protected IQueryable<long> GetTransientSyncStateIds()
        {
            // Join SyncStates with SyncSessions to find transient states
            return _context.SyncStates
                .Join(
                    _context.SyncSessions,
                    state => state.SessionId,
                    session => session.Id,
                    (state, session) => new { state, session })
                .Where(x => x.session.SyncType == SyncType.Transient)
                .Select(x => x.state.Id);
        }

        /// <summary>
        /// Override Delete to perform soft delete (set Deleted = true)
        /// </summary>
        public override void Delete(TEntity entity)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            // Soft delete: the row stays in the table, and Query, GetMore and GetTransient skip it
            // from then on, while GetDeleted still returns it.
            entity.Deleted = true;

            // Marking the entry Modified attaches a detached entity as well, so every column is
            // written back, not just Deleted.
            _context.Entry(entity).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
            // Each single delete saves at once; deleting many entities one by one costs one round
            // trip each.
            _context.SaveChanges();
        }

        /// <summary>
        /// Override Delete by ID to perform soft delete
        /// </summary>
        public override void Delete(long id)
        {
            // An unknown id is ignored silently rather than raising an error.
            var entity = Get(id);
            if (entity != null)
            {
                Delete(entity);
            }
        }

        /// <summary>
        /// Override DeleteMore to perform soft delete
        /// </summary>
        public override void DeleteMore(IEnumerable<long> ids)
        {
            // Any() may enumerate the sequence once before GetMore uses it again.
            if (ids == null || !ids.Any())
                return;

            // Paging(0, 0) is passed with PageSize 0, so the PageSize > 0 check skips paging, and
            // includeTransient is true so records in running sync sessions are deleted too. Rows
            // already deleted are not loaded again.
            var entities = GetMore(ids, new Paging(0, 0), true);
            foreach (var entity in entities)
            {
                entity.Deleted = true;
                _context.Entry(entity).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
            }

            // All flags set in the loop are saved together in one SaveChanges call.
            _context.SaveChanges();
        }

        /// <summary>
        /// Get all non-deleted entities (with optional transient filtering)
        /// </summary>
        public override IQueryable<TEntity> Query(Paging paging, bool includeTransient = false)
        {
            if (paging == null)
                throw new ArgumentNullException(nameof(paging));

            var query = ApplyTransientFilter(
                _dbSet.Where(e => !e.Deleted).AsQueryable(),
                includeTransient);

            // Apply paging if not disabled
            if (!paging.IsDisabled && paging.PageSize > 0)
            {
                // Page is zero-based: with Page 2 and PageSize 50, rows 100 to 149 are returned.
                // The casts to int truncate very large values.
                query = query
                    .Skip((int)(paging.Page * paging.PageSize))
                    .Take((int)paging.PageSize);
            }

            return query;
        }

        /// <summary>
        /// Get multiple non-deleted entities by IDs (with optional transient filtering)
        /// </summary>
        public override IQueryable<TEntity> GetMore(IEnumerable<long> ids, Paging paging, bool includeTransient = false)
        {
            // An empty result is returned as a queryable, so callers can keep composing it the
            // same way as a real result.
            if (ids == null || !ids.Any())
                return _dbSet.Where(e => false); // Return empty queryable

            if (paging == null)
                throw new ArgumentNullException(nameof(paging));

            // The ids are translated into an IN list in the SQL.
            var queryable = ApplyTransientFilter(
                _dbSet.Where(e => ids.Contains(e.Id) && !e.Deleted),
                includeTransient);

            // Apply paging if not disabled
            if (!paging.IsDisabled && paging.PageSize > 0)
            {
                queryable = queryable
                    .Skip((int)(paging.Page * paging.PageSize))
                    .Take((int)paging.PageSize);
            }

            return queryable;
        }

        /// <summary>
        /// Get all deleted entities
        /// </summary>
        public virtual IQueryable<TEntity> GetDeleted()
        {
            // Transient filtering does not apply here, so deleted records from running sessions
            // are included.
            return _dbSet.Where(e => e.Deleted);
        }

        /// <summary>
        /// Get all entities with transient sync state (in-progress sync)
        /// </summary>
        public virtual IQueryable<TEntity> GetTransient()
        {
            var transientStateIds = GetTransientSyncStateIds();
            // Deleted rows are excluded even though they belong to a transient session.
            return _dbSet.Where(e => transientStateIds.Contains(e.SyncStateId) && !e.Deleted);
        }
    }
}
