/*
 * Repository for a tree of global properties. On top of the generic CRUD, it adds lookups by code
 * or external reference, tree navigation and depth checks.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;


namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories
{
    public interface IGlobalPropertyRepository : IEntityRepository<IGlobalProperty>, IRepository
    {
        IGlobalProperty? GetByCode(string code, bool includeTransient = false);
        IGlobalProperty? GetByExtRef(string extRef, bool includeTransient = false);
        IQueryable<IGlobalProperty> GetChildren(long parentPropertyId, bool includeTransient = false);
        IQueryable<IGlobalProperty> GetRoots(bool includeTransient = false);
        /// <summary>
        /// Returns IEnumerable rather than IQueryable, so any further LINQ on the result runs in
        /// memory.
        /// </summary>
        IEnumerable<IGlobalProperty> GetDescendants(long propertyId, bool includeTransient = false);
        IQueryable<IGlobalProperty> GetDeleted();
        IQueryable<IGlobalProperty> GetTransient();
        bool IsRoot(long propertyId);
        int GetDepth(long propertyId);
        bool ValidateTreeDepth(long? parentPropertyId);
    }
}
