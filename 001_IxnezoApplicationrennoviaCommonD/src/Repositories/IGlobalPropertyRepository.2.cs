using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

/// <summary>
/// Repository interface for GlobalProperty entity.
/// Handles hierarchical global properties with methods for querying by Code, ExtRef,
/// parent-child relationships, and validation of tree depth constraints.
/// </summary>
public interface IGlobalPropertyRepository : IEntityRepository<IGlobalProperty>, IRepository
{
    // Query operations
    IGlobalProperty? GetByCode(string code, bool includeTransient = false);

    /// <summary>
    /// Lookup by the shop-side reference from ISyncedEntity.
    /// </summary>
    IGlobalProperty? GetByExtRef(string extRef, bool includeTransient = false);

    IQueryable<IGlobalProperty> GetChildren(long parentPropertyId, bool includeTransient = false);

    IQueryable<IGlobalProperty> GetRoots(bool includeTransient = false);

    /// <summary>
    /// Returns IEnumerable rather than IQueryable, because walking the tree cannot be expressed as
    /// a single query.
    /// </summary>
    IEnumerable<IGlobalProperty> GetDescendants(long propertyId, bool includeTransient = false);

    /// <summary>
    /// Soft-deleted rows, which normal queries leave out.
    /// </summary>
    IQueryable<IGlobalProperty> GetDeleted();

    IQueryable<IGlobalProperty> GetTransient();

    bool IsRoot(long propertyId);

    int GetDepth(long propertyId);

    /// <summary>
    /// Tells whether a child may be added under the given parent without exceeding the allowed
    /// depth; null means a new root.
    /// </summary>
    bool ValidateTreeDepth(long? parentPropertyId);
}
