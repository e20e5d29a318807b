/*
 * Serves the media category tree on top of SyncedEntityRepository, with each row pointing to its
 * parent through ParentMediaCategoryId. Explicit interface members forward to the base methods so
 * IMediaCategory callers reach the same code, and Update and Delete cast back to MediaCategory.
 * Lookups by code, external reference, parent and root skip soft-deleted rows and pass through
 * ApplyTransientFilter with the caller's includeTransient flag. GetDescendants builds a subtree
 * from repeated GetChildren calls.
 */
using System.Collections.Generic;
using System.Linq;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories;

/// <summary>
/// Repository for the <see cref="MediaCategory"/> taxonomy.
/// Adds parent/child queries on the nullable <see cref="MediaCategory.ParentMediaCategoryId"/>.
/// </summary>
public class MediaCategoryRepository : SyncedEntityRepository<MediaCategory>, IMediaCategoryRepository
{
  public MediaCategoryRepository(RennoViaDbContext context) : base(context)
  {
  }

  public override MediaCategory New()
    => new MediaCategory();

  IMediaCategory IEntityRepository<IMediaCategory>.New() => New();

  IMediaCategory? IEntityRepository<IMediaCategory>.Get(long id) => Get(id);

  IQueryable<IMediaCategory> IEntityRepository<IMediaCategory>.GetMore(IEnumerable<long> ids, Itfc.Dtos.General.Paging paging, bool includeTransient)
    => GetMore(ids, paging, includeTransient);

  IQueryable<IMediaCategory> IEntityRepository<IMediaCategory>.Query(Itfc.Dtos.General.Paging paging, bool includeTransient)
    => Query(paging, includeTransient);

  /// <summary>
  /// The cast needs a MediaCategory instance, and any other implementation throws
  /// InvalidCastException. Delete below has the same requirement.
  /// </summary>
  void IEntityRepository<IMediaCategory>.Update(IMediaCategory entity) => Update((MediaCategory)entity);

  void IEntityRepository<IMediaCategory>.Delete(IMediaCategory entity) => Delete((MediaCategory)entity);

  public IMediaCategory? GetByCode(string code, bool includeTransient = false)
  {
    // A blank code returns null without querying. If several live rows share a code, the first one
    // the query returns wins.
    if (string.IsNullOrWhiteSpace(code))
      return null;
    return ApplyTransientFilter(_dbSet.Where(c => c.Code == code && !c.Deleted), includeTransient).FirstOrDefault();
  }

  public IMediaCategory? GetByExtRef(string extRef, bool includeTransient = false)
  {
    // Works like GetByCode, but matches ExtRef.
    if (string.IsNullOrWhiteSpace(extRef))
      return null;
    return ApplyTransientFilter(_dbSet.Where(c => c.ExtRef == extRef && !c.Deleted), includeTransient)
      .FirstOrDefault();
  }

  /// <summary>
  /// The comparison with a parent id never matches rows whose parent is null, so roots are only
  /// reached through GetRoots.
  /// </summary>
  public IQueryable<IMediaCategory> GetChildren(long parentCategoryId, bool includeTransient = false)
    => ApplyTransientFilter(_dbSet.Where(c => c.ParentMediaCategoryId == parentCategoryId && !c.Deleted), includeTransient);

  /// <summary>
  /// Top-level categories have no parent.
  /// </summary>
  public IQueryable<IMediaCategory> GetRoots(bool includeTransient = false)
    => ApplyTransientFilter(_dbSet.Where(c => c.ParentMediaCategoryId == null && !c.Deleted), includeTransient);

  /// <summary>
  /// Builds a depth-first list in which each child is followed by its own descendants. For example,
  /// if A has children B and C, and B has child D, the result for A is B, D, C. A itself is never
  /// included, and sibling order is whatever the query returns. Each level runs one query, so a
  /// subtree of N categories costs N queries. Children are built into a list before recursing, so
  /// no reader stays open during the nested queries. A soft-deleted child hides its whole subtree.
  /// </summary>
  public IEnumerable<IMediaCategory> GetDescendants(long categoryId, bool includeTransient = false)
  {
    var all = new List<IMediaCategory>();
    var children = GetChildren(categoryId, includeTransient).ToList();
    foreach (var child in children)
    {
      all.Add(child);
      var grandchildren = GetDescendants(child.Id, includeTransient);
      all.AddRange(grandchildren);
    }
    return all;
  }

  /// <summary>
  /// Returns soft-deleted categories.
  /// </summary>
  IQueryable<IMediaCategory> IMediaCategoryRepository.GetDeleted()
    => GetDeleted();

  /// <summary>
  /// Forwards to the base GetTransient so IMediaCategoryRepository callers get the base behaviour.
  /// </summary>
  IQueryable<IMediaCategory> IMediaCategoryRepository.GetTransient()
    => GetTransient();
}
