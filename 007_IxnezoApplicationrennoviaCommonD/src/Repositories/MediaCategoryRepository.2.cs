using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using System.Collections.Generic;
using System.Linq;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories
{
	/// <summary>
	/// Hierarchical media categories with unlimited depth; the explicit interface members cast to
	/// MediaCategory and throw on any other implementation.
	/// </summary>
	public class MediaCategoryRepository : SyncedEntityRepository<MediaCategory>, IMediaCategoryRepository, IEntityRepository<IMediaCategory>
	{
		public MediaCategoryRepository(RennoViaDbContext context) : base(context)
		{
		}

		public override MediaCategory New()
		{
			return new MediaCategory();
		}

		IMediaCategory IEntityRepository<IMediaCategory>.New()
		{
			return New();
		}

		IMediaCategory IEntityRepository<IMediaCategory>.Get(long id)
		{
			return Get(id);
		}

		IQueryable<IMediaCategory> IEntityRepository<IMediaCategory>.GetMore(IEnumerable<long> ids, Paging paging, bool includeTransient)
		{
			return GetMore(ids, paging, includeTransient);
		}

		IQueryable<IMediaCategory> IEntityRepository<IMediaCategory>.Query(Paging paging, bool includeTransient)
		{
			return Query(paging, includeTransient);
		}

		void IEntityRepository<IMediaCategory>.Update(IMediaCategory entity)
		{
			Update((MediaCategory)entity);
		}

		void IEntityRepository<IMediaCategory>.Delete(IMediaCategory entity)
		{
			Delete((MediaCategory)entity);
		}

		public IMediaCategory GetByCode(string code, bool includeTransient = false)
		{
			if (string.IsNullOrWhiteSpace(code))
				return null;

			// Soft-deleted categories never match; with duplicate codes the first row returned is
			// used.
			var query = _dbSet.Where(c => c.Code == code && !c.Deleted);
			return ApplyTransientFilter(query, includeTransient).FirstOrDefault();
		}

		public IMediaCategory GetByExtRef(string extRef, bool includeTransient = false)
		{
			if (string.IsNullOrWhiteSpace(extRef))
				return null;

			var query = _dbSet.Where(c => c.ExtRef == extRef && !c.Deleted);
			return ApplyTransientFilter(query, includeTransient).FirstOrDefault();
		}

		/// <summary>
		/// Returns only direct children; use GetDescendants for the full subtree.
		/// </summary>
		public IQueryable<IMediaCategory> GetChildren(long parentCategoryId, bool includeTransient = false)
		{
			var query = _dbSet.Where(c => c.ParentMediaCategoryId == parentCategoryId && !c.Deleted);
			return ApplyTransientFilter(query, includeTransient);
		}

		public IQueryable<IMediaCategory> GetRoots(bool includeTransient = false)
		{
			var query = _dbSet.Where(c => c.ParentMediaCategoryId == null && !c.Deleted);
			return ApplyTransientFilter(query, includeTransient);
		}

		/// <summary>
		/// Depth-first order with one query per category; a parent-id cycle would recurse until the
		/// stack overflows.
		/// </summary>
		public IEnumerable<IMediaCategory> GetDescendants(long categoryId, bool includeTransient = false)
		{
			var result = new List<IMediaCategory>();
			var children = GetChildren(categoryId, includeTransient).ToList();

			foreach (var child in children)
			{
				result.Add(child);
				var descendants = GetDescendants(child.Id, includeTransient);
				result.AddRange(descendants);
			}

			return result;
		}

		IQueryable<IMediaCategory> IMediaCategoryRepository.GetDeleted()
		{
			return GetDeleted();
		}

		IQueryable<IMediaCategory> IMediaCategoryRepository.GetTransient()
		{
			return GetTransient();
		}
	}
}
