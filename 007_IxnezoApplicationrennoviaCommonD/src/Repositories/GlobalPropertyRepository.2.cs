using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using System.Collections.Generic;
using System.Linq;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories
{
	/// <summary>
	/// Two-level tree of settings; the explicit interface members let callers work through
	/// IGlobalProperty while storage uses the concrete type.
	/// </summary>
	public class GlobalPropertyRepository : SyncedEntityRepository<GlobalProperty>, IGlobalPropertyRepository, IEntityRepository<IGlobalProperty>
	{
		public const int MaxTreeDepth = 1;

		public GlobalPropertyRepository(RennoViaDbContext context) : base(context)
		{
		}

		public override GlobalProperty New()
		{
			return new GlobalProperty();
		}

		IGlobalProperty IEntityRepository<IGlobalProperty>.New()
		{
			return New();
		}

		IGlobalProperty IEntityRepository<IGlobalProperty>.Get(long id)
		{
			return Get(id);
		}

		IQueryable<IGlobalProperty> IEntityRepository<IGlobalProperty>.GetMore(IEnumerable<long> ids, Itfc.Dtos.General.Paging paging, bool includeTransient)
		{
			return GetMore(ids, paging, includeTransient);
		}

		IQueryable<IGlobalProperty> IEntityRepository<IGlobalProperty>.Query(Itfc.Dtos.General.Paging paging, bool includeTransient)
		{
			return Query(paging, includeTransient);
		}

		/// <summary>
		/// The cast throws if the caller passes an IGlobalProperty that is not a GlobalProperty.
		/// </summary>
		void IEntityRepository<IGlobalProperty>.Update(IGlobalProperty entity)
		{
			Update((GlobalProperty)entity);
		}

		void IEntityRepository<IGlobalProperty>.Delete(IGlobalProperty entity)
		{
			Delete((GlobalProperty)entity);
		}

		public IGlobalProperty GetByCode(string code, bool includeTransient = false)
		{
			if (string.IsNullOrWhiteSpace(code))
				return null;

			// Soft-deleted rows are excluded; if several rows share a code, the first one the
			// database returns wins.
			var query = _dbSet.Where(p => p.Code == code && !p.Deleted);
			return ApplyTransientFilter(query, includeTransient).FirstOrDefault();
		}

		public IGlobalProperty GetByExtRef(string extRef, bool includeTransient = false)
		{
			if (string.IsNullOrWhiteSpace(extRef))
				return null;

			var query = _dbSet.Where(p => p.ExtRef == extRef && !p.Deleted);
			return ApplyTransientFilter(query, includeTransient).FirstOrDefault();
		}

		public IQueryable<IGlobalProperty> GetChildren(long parentPropertyId, bool includeTransient = false)
		{
			var query = _dbSet.Where(p => p.ParentPropertyId == parentPropertyId && !p.Deleted);
			return ApplyTransientFilter(query, includeTransient);
		}

		public IQueryable<IGlobalProperty> GetRoots(bool includeTransient = false)
		{
			var query = _dbSet.Where(p => p.ParentPropertyId == null && !p.Deleted);
			return ApplyTransientFilter(query, includeTransient);
		}

		/// <summary>
		/// Depth-first: each child is followed immediately by its own descendants. Issues one query
		/// per node, and a cycle in parent ids would recurse without end.
		/// </summary>
		public IEnumerable<IGlobalProperty> GetDescendants(long propertyId, bool includeTransient = false)
		{
			var result = new List<IGlobalProperty>();
			var children = GetChildren(propertyId, includeTransient).ToList();

			foreach (var child in children)
			{
				result.Add(child);
				var descendants = GetDescendants(child.Id, includeTransient);
				result.AddRange(descendants);
			}

			return result;
		}

		IQueryable<IGlobalProperty> IGlobalPropertyRepository.GetDeleted()
		{
			return GetDeleted();
		}

		IQueryable<IGlobalProperty> IGlobalPropertyRepository.GetTransient()
		{
			return GetTransient();
		}

		public bool IsRoot(long propertyId)
		{
			var property = Get(propertyId);
			if (property == null)
				return false;

			return property.ParentPropertyId == null;
		}

		/// <summary>
		/// Counts ancestors: a root is 0, its child 1. Returns -1 when the property does not exist;
		/// a missing parent stops the walk with the depth counted so far.
		/// </summary>
		public int GetDepth(long propertyId)
		{
			var property = Get(propertyId);
			if (property == null)
				return -1;

			var depth = 0;
			var currentId = property.ParentPropertyId;

			while (currentId != null)
			{
				depth++;
				var parent = Get(currentId.Value);
				if (parent == null)
					break;
				currentId = parent.ParentPropertyId;
			}

			return depth;
		}

		/// <summary>
		/// Call before assigning a parent. Null parent is always allowed; an unknown parent id is
		/// rejected.
		/// </summary>
		public bool ValidateTreeDepth(long? parentPropertyId)
		{
			if (parentPropertyId == null)
				return true;

			var parent = Get(parentPropertyId.Value);
			if (parent == null)
				return false;

			// A GlobalProperty can have:
			// - Level 0 (root, no parent)
			// - Level 1 (child of level 0 root)
			// Nothing deeper. So the parent must be a root (no grandparent).
			return parent.ParentPropertyId == null;
		}
	}
}
