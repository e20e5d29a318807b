/*
 * Keeps links between product categories and products, each keyed by the pair of category id and
 * product id. Reads return queries that run when the caller enumerates them, while Update and
 * every Delete save at once. Delete by keys finds the link and passes it to the entity overload.
 * The bulk deletes enumerate the matching links, mark each one removed and save once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories;

/// <summary>
/// Repository for the mandatory-product link between product categories and products.
/// </summary>
public class MandatoryProductRepository : IMandatoryProductRepository
{
  protected readonly RennoViaDbContext _context;
  protected readonly DbSet<MandatoryProduct> _dbSet;

  public MandatoryProductRepository(RennoViaDbContext context)
  {
    _context = context ?? throw new ArgumentNullException(nameof(context));
    _dbSet = _context.Set<MandatoryProduct>();
  }

  public IMandatoryProduct New()
    => new MandatoryProduct();

  /// <summary>
  /// Find takes the composite key in the order categoryId then productId, and returns an already
  /// tracked instance before it queries the store.
  /// </summary>
  public IMandatoryProduct? Get(long categoryId, long productId, bool includeTransient = false)
    => _dbSet.Find(categoryId, productId);

  public IQueryable<IMandatoryProduct> GetByCategory(long categoryId, bool includeTransient = false)
    => _dbSet.Where(m => m.ProductCategoryId == categoryId);

  public IQueryable<IMandatoryProduct> GetByProduct(long productId, bool includeTransient = false)
    => _dbSet.Where(m => m.ProductId == productId);

  public IQueryable<IMandatoryProduct> GetByType(Itfc.Enumerations.MandatoryProductType type, bool includeTransient = false)
    => _dbSet.Where(m => m.Type == type);

  public IQueryable<IMandatoryProduct> Query(IPaging paging, bool includeTransient = false)
  {
    if (paging == null)
      throw new ArgumentNullException(nameof(paging));
    IQueryable<IMandatoryProduct> q = _dbSet.AsQueryable();
    // Page is zero-based. For example, Page 2 with PageSize 10 skips 20 rows and takes 10. A
    // disabled paging or a PageSize of 0 returns every row.
    if (!paging.IsDisabled && paging.PageSize > 0)
      q = q.OrderBy(m => m.ProductCategoryId).ThenBy(m => m.ProductId).Skip(paging.Page * paging.PageSize).Take(paging.PageSize);
    return q;
  }

  public void Update(IMandatoryProduct entity)
  {
    if (entity == null)
      throw new ArgumentNullException(nameof(entity));
    // Only the concrete MandatoryProduct is saved, and other implementations are ignored without
    // error.
    if (entity is MandatoryProduct m)
    {
      // Setting the state to Modified attaches a detached entity and writes all its columns.
      _context.Entry(m).State = EntityState.Modified;
      _context.SaveChanges();
    }
  }

  public void Delete(long categoryId, long productId)
  {
    // A missing link makes this a no-op.
    var existing = Get(categoryId, productId);
    if (existing != null)
      Delete(existing);
  }

  public void Delete(IMandatoryProduct entity)
  {
    if (entity == null)
      throw new ArgumentNullException(nameof(entity));
    if (entity is MandatoryProduct m)
    {
      _dbSet.Remove(m);
      _context.SaveChanges();
    }
  }

  public void DeleteByCategory(long categoryId)
  {
    // Remove only marks each link, so the single SaveChanges deletes them all together.
    // SaveChanges still runs when nothing matched.
    foreach (var m in GetByCategory(categoryId).OfType<MandatoryProduct>())
      _dbSet.Remove(m);
    _context.SaveChanges();
  }

  public void DeleteByProduct(long productId)
  {
    // Works like DeleteByCategory, but filters on the product side of the key.
    foreach (var m in GetByProduct(productId).OfType<MandatoryProduct>())
      _dbSet.Remove(m);
    _context.SaveChanges();
  }
}
