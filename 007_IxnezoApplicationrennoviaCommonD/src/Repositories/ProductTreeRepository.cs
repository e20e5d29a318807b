using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using IProductTree = Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.IProductTree;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories;

/// <summary>
/// Repository for the category tree; unlike the product repositories it derives from
/// EntityRepository, not SyncedEntityRepository.
/// </summary>
public class ProductTreeRepository : EntityRepository<ProductTree>, IProductTreeRepository
{
    public ProductTreeRepository(RennoViaDbContext context) : base(context)
    {
    }

    public override ProductTree New() => new();

    IProductTree IEntityRepository<IProductTree>.New() => New();

    IProductTree? IEntityRepository<IProductTree>.Get(long id) => Get(id);

    IQueryable<IProductTree> IEntityRepository<IProductTree>.GetMore(IEnumerable<long> ids, Paging paging, bool includeTransient)
        => GetMore(ids, paging, includeTransient);

    IQueryable<IProductTree> IEntityRepository<IProductTree>.Query(Paging paging, bool includeTransient)
        => Query(paging, includeTransient);

    void IEntityRepository<IProductTree>.Update(IProductTree entity) => Update((ProductTree)entity);

    void IEntityRepository<IProductTree>.Delete(IProductTree entity) => Delete((ProductTree)entity);

    /// <summary>
    /// includeTransient is accepted for interface compatibility but this query neither filters
    /// deleted nor transient rows.
    /// </summary>
    public IProductTree? GetByCategory(long categoryId, bool includeTransient = false)
        => _dbSet.FirstOrDefault(t => t.ProductCategoryId == categoryId);

    public IQueryable<IProductTree> GetChildren(long parentTreeId, bool includeTransient = false)
        => _dbSet.Where(t => t.ParentProductTreeId == parentTreeId);

    /// <summary>
    /// Roots are nodes with no parent id; the transient flag is not applied here either.
    /// </summary>
    public IQueryable<IProductTree> GetRoots(bool includeTransient = false)
        => _dbSet.Where(t => t.ParentProductTreeId == null);

    /// <summary>
    /// Depth-first walk returning each child followed by its whole subtree. Every level runs one
    /// query per node, so a tree of n nodes costs n queries; a cycle in the parent links would
    /// recurse until the stack overflows.
    /// </summary>
    public IEnumerable<IProductTree> GetDescendants(long treeId, bool includeTransient = false)
    {
        var results = new List<IProductTree>();
        // Materialised with ToList before recursing so each child query completes before the next
        // one opens on the same context.
        var children = GetChildren(treeId, includeTransient).ToList();

        foreach (var child in children)
        {
            results.Add(child);
            var grandChildren = GetDescendants(child.Id, includeTransient);
            results.AddRange(grandChildren);
        }

        return results;
    }
}
