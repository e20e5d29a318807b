using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

public interface IProductTreeRepository : IEntityRepository<IProductTree>, IRepository
{
    // Query operations
    IProductTree? GetByCategory(long categoryId, bool includeTransient = false);

    IQueryable<IProductTree> GetChildren(long parentTreeId, bool includeTransient = false);

    IQueryable<IProductTree> GetRoots(bool includeTransient = false);

    /// <summary>
    /// Materialized walk of the whole subtree.
    /// </summary>
    IEnumerable<IProductTree> GetDescendants(long treeId, bool includeTransient = false);
}
