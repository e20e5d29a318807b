using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories
{
	/// <summary>
	/// Base for repositories whose entities are keyed by a single long id; subclasses supply New so
	/// callers never construct entities directly.
	/// </summary>
	public abstract class EntityRepository<TEntity> : IEntityRepository<TEntity>
		where TEntity : class, IBaseEntity
	{
		protected readonly RennoViaDbContext _context;
		protected readonly DbSet<TEntity> _dbSet;

		protected EntityRepository(RennoViaDbContext context)
		{
			_context = context ?? throw new ArgumentNullException(nameof(context));
			_dbSet = _context.Set<TEntity>();
		}

		public abstract TEntity New();

		public virtual TEntity Get(long id)
		{
			return _dbSet.Find(id);
		}

		public virtual IQueryable<TEntity> GetMore(IEnumerable<long> ids, Paging paging, bool includeTransient = false)
		{
			// A null or empty id list yields an always-empty query instead of throwing, and this
			// check runs before the paging null check.
			if (ids == null || !ids.Any())
				return _dbSet.Where(e => false);

			if (paging == null)
				throw new ArgumentNullException(nameof(paging));

			var query = _dbSet.Where(e => ids.Contains(((IIdEntity)e).Id));

			// Page is zero-based: page 2 with size 25 skips 50 rows and takes 25. A page size of
			// zero or less returns every match.
			if (!paging.IsDisabled && paging.PageSize > 0)
			{
				query = query
					.Skip(paging.Page * paging.PageSize)
					.Take(paging.PageSize);
			}

			return query;
		}

		public virtual IQueryable<TEntity> Query(Paging paging, bool includeTransient = false)
		{
			if (paging == null)
				throw new ArgumentNullException(nameof(paging));

			var query = _dbSet.AsQueryable();

			if (!paging.IsDisabled && paging.PageSize > 0)
			{
				query = query
					.Skip(paging.Page * paging.PageSize)
					.Take(paging.PageSize);
			}

			return query;
		}

		public virtual void Update(TEntity entity)
		{
			if (entity == null)
				throw new ArgumentNullException(nameof(entity));

			// An id of zero marks a record never saved, so it is inserted; anything else is
			// attached as fully modified.
			if (entity is IIdEntity idEntity && idEntity.Id == 0)
			{
				_dbSet.Add(entity);
			}
			else
			{
				_context.Entry(entity).State = EntityState.Modified;
			}

			// On a failed save the entity is detached so the shared context does not keep retrying
			// it on the next SaveChanges; errors while detaching are swallowed so the original
			// exception is rethrown.
			try
			{
				_context.SaveChanges();
			}
			catch
			{
				// Detach the entity on save failure
				try { _context.Entry(entity).State = EntityState.Detached; }
				catch { }
				throw;
			}
		}

		public virtual void Delete(TEntity entity)
		{
			if (entity == null)
				throw new ArgumentNullException(nameof(entity));

			_dbSet.Remove(entity);
			_context.SaveChanges();
		}

		public virtual void Delete(long id)
		{
			var entity = Get(id);
			if (entity != null)
			{
				Delete(entity);
			}
		}

		public virtual void DeleteMore(IEnumerable<long> ids)
		{
			if (ids == null || !ids.Any())
				return;

			// Paging of (0, 0) has page size zero, so every matching id is returned rather than
			// one page.
			var entities = GetMore(ids, new Paging(0, 0));
			_dbSet.RemoveRange(entities);
			_context.SaveChanges();
		}
	}
}
