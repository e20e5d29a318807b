/*
 * Stores global settings as a tree of at most two levels and finds them by code, external
 * reference or parent. It inherits the shared operations and the deleted and transient queries
 * from the synced base class. The explicit interface members forward the IGlobalProperty contract
 * to the typed methods. The lookups leave out soft-deleted rows and pass the includeTransient flag
 * to the inherited transient filter. The depth methods walk the parent links one Get at a time,
 * and ValidateTreeDepth holds new entries to a root or a direct child of a root.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories
{
    /// <summary>
    /// Repository implementation for GlobalProperty entities with GP-specific queries.
    /// </summary>
    public class GlobalPropertyRepository 
        : SyncedEntityRepository<GlobalProperty>, IGlobalPropertyRepository
    {
        /// <summary>
        /// A root has depth 0, so 1 allows only roots and their direct children, as
        /// ValidateTreeDepth enforces.
        /// </summary>
        public const int MaxTreeDepth = 1;

        public GlobalPropertyRepository(RennoViaDbContext context) 
            : base(context)
        {
        }

        public override GlobalProperty New()
        {
            return new GlobalProperty();
        }

        IGlobalProperty IEntityRepository<IGlobalProperty>.New()
        {
            return this.New();
        }

        IGlobalProperty IEntityRepository<IGlobalProperty>.Get(long id)
        {
            return this.Get(id);
        }

        IQueryable<IGlobalProperty> IEntityRepository<IGlobalProperty>.GetMore(
            IEnumerable<long> ids, 
            Itfc.Dtos.General.Paging paging, 
            bool includeTransient)
        {
            return this.GetMore(ids, paging, includeTransient);
        }

        IQueryable<IGlobalProperty> IEntityRepository<IGlobalProperty>.Query(
            Itfc.Dtos.General.Paging paging, 
            bool includeTransient)
        {
            return this.Query(paging, includeTransient);
        }

        void IEntityRepository<IGlobalProperty>.Update(IGlobalProperty entity)
        {
            // The cast throws InvalidCastException if another IGlobalProperty implementation is
            // passed in.
            this.Update((GlobalProperty)entity);
        }

        void IEntityRepository<IGlobalProperty>.Delete(IGlobalProperty entity)
        {
            this.Delete((GlobalProperty)entity);
        }

        /// <summary>
        /// Retrieves a property by its unique code.
        /// </summary>
        public IGlobalProperty GetByCode(string code, bool includeTransient = false)
        {
            // A null or blank code returns null without querying.
            if (string.IsNullOrWhiteSpace(code))
            {
                return null;
            }

            var query = this._dbSet
                .Where(p => p.Code == code && p.Deleted == false);

            query = this.ApplyTransientFilter(query, includeTransient);

            // Returns the first live match, or null if none is found.
            return query.FirstOrDefault();
        }

        /// <summary>
        /// Retrieves a property by its external reference.
        /// </summary>
        public IGlobalProperty GetByExtRef(string extRef, bool includeTransient = false)
        {
            if (string.IsNullOrWhiteSpace(extRef))
            {
                return null;
            }

            var query = this._dbSet
                .Where(p => p.ExtRef == extRef && p.Deleted == false);
            
            query = this.ApplyTransientFilter(query, includeTransient);

            return query.FirstOrDefault();
        }

        /// <summary>
        /// Retrieves direct children of a parent property.
        /// </summary>
        public IQueryable<IGlobalProperty> GetChildren(long parentPropertyId, bool includeTransient = false)
        {
            // Soft-deleted children are left out, and the query runs only when the caller
            // enumerates it.
            var query = this._dbSet
                .Where(p => p.ParentPropertyId == parentPropertyId && p.Deleted == false);

            return this.ApplyTransientFilter(query, includeTransient);
        }

        /// <summary>
        /// Retrieves root-level properties (no parent).
        /// </summary>
        public IQueryable<IGlobalProperty> GetRoots(bool includeTransient = false)
        {
            var query = this._dbSet
                .Where(p => p.ParentPropertyId == null && p.Deleted == false);

            return this.ApplyTransientFilter(query, includeTransient);
        }

        /// <summary>
        /// Gets all descendants of a property (children, grandchildren, etc.).
        /// </summary>
        public IEnumerable<IGlobalProperty> GetDescendants(long propertyId, bool includeTransient = false)
        {
            // Builds the list depth-first, with one query per node: a root with children B and C,
            // where B has child D, gives [B, D, C].
            var result = new List<IGlobalProperty>();
            var children = this.GetChildren(propertyId, includeTransient).ToList();

            foreach (var child in children)
            {
                result.Add(child);
                var grandChildren = this.GetDescendants(child.Id, includeTransient);
                result.AddRange(grandChildren);
            }

            return result;
        }

        /// <summary>
        /// Gets soft-deleted properties tracked for synchronization.
        /// </summary>
        IQueryable<IGlobalProperty> IGlobalPropertyRepository.GetDeleted()
        {
            return this.GetDeleted();
        }

        /// <summary>
        /// Gets transient properties pending synchronization.
        /// </summary>
        IQueryable<IGlobalProperty> IGlobalPropertyRepository.GetTransient()
        {
            return this.GetTransient();
        }

        /// <summary>
        /// Checks if a property is at root level (has no parent).
        /// </summary>
        public bool IsRoot(long propertyId)
        {
            var property = this.Get(propertyId);
            // A missing id counts as not a root, as does any property with a parent.
            return property != null && property.ParentPropertyId == null;
        }

        /// <summary>
        /// Gets the depth of a property in the tree (0 = root).
        /// </summary>
        public int GetDepth(long propertyId)
        {
            var property = this.Get(propertyId);
            if (property == null)
            {
                // -1 tells a missing id apart from a root, which has depth 0.
                return -1;
            }

            int depth = 0;
            var current = property.ParentPropertyId;

            while (current.HasValue)
            {
                depth++;
                // Get does not filter soft-deleted rows, so deleted ancestors still count toward
                // the depth.
                var parent = this.Get(current.Value);
                if (parent == null)
                {
                    // A broken chain stops counting: a property whose parent id matches no row
                    // gets depth 1.
                    break;
                }
                current = parent.ParentPropertyId;
            }

            return depth;
        }

        /// <summary>
        /// Validates if a property can be placed at a certain level in the tree.
        /// </summary>
        public bool ValidateTreeDepth(long? parentPropertyId)
        {
            // Allow root level
            if (parentPropertyId == null)
            {
                return true;
            }

            var parent = this.Get(parentPropertyId.Value);
            if (parent == null)
            {
                // A parent id that matches no row is rejected.
                return false;
            }

            // Allow new properties only if the parent is a root
            // This implements: root → first child allowed → no further nesting
            return parent.ParentPropertyId == null;
        }
    }
}
