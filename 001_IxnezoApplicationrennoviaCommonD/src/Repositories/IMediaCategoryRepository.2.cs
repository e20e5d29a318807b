using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

/// <summary>
/// Hierarchical media categories; roots have no parent.
/// </summary>
public interface IMediaCategoryRepository : IEntityRepository<IMediaCategory>, IRepository
{
    // Query operations
    IMediaCategory? GetByCode(string code, bool includeTransient = false);

    IMediaCategory? GetByExtRef(string extRef, bool includeTransient = false);

    IQueryable<IMediaCategory> GetChildren(long parentCategoryId, bool includeTransient = false);

    IQueryable<IMediaCategory> GetRoots(bool includeTransient = false);

    /// <summary>
    /// Materialized result covering the whole subtree below the category.
    /// </summary>
    IEnumerable<IMediaCategory> GetDescendants(long categoryId, bool includeTransient = false);

    IQueryable<IMediaCategory> GetDeleted();

    IQueryable<IMediaCategory> GetTransient();
}
