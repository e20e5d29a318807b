/*
 * Implements the shared create, read, update and delete operations that concrete repositories
 * inherit, each one working on the single entity set taken from the context at construction. Reads
 * return deferred queries that can be paged by a zero-based page number and a page size. Writes
 * save at once, so every call to Update, Delete or DeleteMore is its own save. DeleteMore reuses
 * GetMore with paging switched off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories
{
    /// <summary>
    /// Generic repository implementation providing basic CRUD operations using Entity Framework Core.
    /// </summary>
    /// <typeparam name="TEntity">The type of entity this repository handles.</typeparam>
    public abstract class EntityRepository<TEntity> : IEntityRepository<TEntity>, IRepository
        where TEntity : class, IBaseEntity
    {
        protected readonly RennoViaDbContext _context;
        protected readonly DbSet<TEntity> _dbSet;

        /// <summary>
        /// Subclasses supply the concrete instance, so callers can build entities without knowing
        /// the concrete type.
        /// </summary>
        public abstract TEntity New();

        protected EntityRepository(RennoViaDbContext context)
        {
            this._context = context ?? throw new ArgumentNullException(nameof(context));
            this._dbSet = this._context.Set<TEntity>();
        }

        public virtual TEntity Get(long id)
        {
            // Find checks entities the context already tracks before it queries the database, and
            // returns null when no row has this key.
            return _dbSet.Find(id);
        }

        public virtual IQueryable<TEntity> GetMore(IEnumerable<long> ids, Paging paging, bool includeTransient = false)
        {
            if (ids == null || !ids.Any())
            {
                // An empty or null id list gives an empty query instead of every row.
                return _dbSet.Where(e => false);
            }

            if (paging == null)
            {
                throw new ArgumentNullException(nameof(paging));
            }

            // The cast to IIdEntity lets the filter reach Id on any entity type, and it is
            // translated into a SQL IN list.
            var query = _dbSet.Where(e => ids.Contains(((IIdEntity)e).Id));

            if (!paging.IsDisabled && paging.PageSize > 0)
            {
                // Page is zero-based: Page 2 with PageSize 10 skips 20 rows and takes 10. A
                // PageSize of 0 or less returns every match.
                query = query.Skip(paging.Page * paging.PageSize).Take(paging.PageSize);
            }

            return query;
        }

        public virtual IQueryable<TEntity> Query(Paging paging, bool includeTransient = false)
        {
            if (paging == null)
            {
                throw new ArgumentNullException(nameof(paging));
            }

            IQueryable<TEntity> query = _dbSet.AsQueryable();

            if (!paging.IsDisabled && paging.PageSize > 0)
            {
                query = query.Skip(paging.Page * paging.PageSize).Take(paging.PageSize);
            }
            
            return query;
        }

        public virtual void Update(TEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            // An Id of 0 marks an entity that was never saved, so it is inserted; any other entity
            // is marked as modified in full.
            if (entity is IIdEntity idEntity && idEntity.Id == 0)
            {
                _dbSet.Add(entity);
            }
            else
            {
                _context.Entry(entity).State = EntityState.Modified;
            }

            try
            {
                _context.SaveChanges();
            }
            catch
            {
                // Detaching keeps the failed change out of the next SaveChanges on this shared
                // context. Any error from detaching is ignored so the original exception is
                // rethrown.
                try { _context.Entry(entity).State = EntityState.Detached; } catch {}
                
                throw;
            }
        }

        public virtual void Delete(TEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            _dbSet.Remove(entity);
            _context.SaveChanges();
        }

        public virtual void Delete(long id)
        {
            // An id with no row is a silent no-op.
            var entity = Get(id);

            if (entity != null)
            {
                Delete(entity);
            }
        }

        public virtual void DeleteMore(IEnumerable<long> ids)
        {
            if (ids == null || !ids.Any())
            {
                return;
            }

            // A page size of 0 turns paging off, so every entity with a listed id is loaded and
            // removed in one save.
            var entities = GetMore(ids, new Paging(0, 0), false);
            _dbSet.RemoveRange(entities);
            _context.SaveChanges();
        }
    }
}
