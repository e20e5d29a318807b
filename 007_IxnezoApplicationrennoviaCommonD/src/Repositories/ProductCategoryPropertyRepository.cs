using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories;

public class ProductCategoryPropertyRepository : IProductCategoryPropertyRepository, IRepository
{
    protected readonly RennoViaDbContext _context;
    protected readonly DbSet<ProductCategoryProperty> _dbSet;

    public ProductCategoryPropertyRepository(RennoViaDbContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
        _dbSet = _context.Set<ProductCategoryProperty>();
    }

    public IProductCategoryProperty New() => new ProductCategoryProperty();

    /// <summary>
    /// includeTransient is ignored here and in the other queries. Find checks tracked entities
    /// before querying, and the key order is global property, then category.
    /// </summary>
    public IProductCategoryProperty? Get(long globalPropertyId, long categoryId, bool includeTransient = false)
    {
        return _dbSet.Find(globalPropertyId, categoryId);
    }

    public IQueryable<IProductCategoryProperty> GetByCategory(long categoryId, bool includeTransient = false)
    {
        return _dbSet.Where(p => p.ProductCategoryId == categoryId);
    }

    public IQueryable<IProductCategoryProperty> GetByProperty(long globalPropertyId, bool includeTransient = false)
    {
        return _dbSet.Where(p => p.GlobalPropertyId == globalPropertyId);
    }

    public IQueryable<IProductCategoryProperty> GetByPriceRange(decimal minPrice, decimal maxPrice, bool includeTransient = false)
    {
        return _dbSet.Where(p => p.Price >= minPrice && p.Price <= maxPrice);
    }

    /// <summary>
    /// Page is zero-based: page 2 with size 20 skips 40 rows and takes 20. A disabled paging or a
    /// page size of zero or less returns every row. No ordering is applied, so pages need not be
    /// stable.
    /// </summary>
    public IQueryable<IProductCategoryProperty> Query(IPaging paging, bool includeTransient = false)
    {
        if (paging == null) throw new ArgumentNullException(nameof(paging));
        IQueryable<IProductCategoryProperty> q = _dbSet.AsQueryable();
        if (!paging.IsDisabled && paging.PageSize > 0)
            q = q.Skip(paging.Page * paging.PageSize).Take(paging.PageSize);
        return q;
    }

    public void Update(IProductCategoryProperty entity)
    {
        if (entity == null) throw new ArgumentNullException(nameof(entity));
        // Entities of another implementing type are silently ignored, here and in Delete.
        if (entity is ProductCategoryProperty concrete)
        {
            var existing = _dbSet.Find(concrete.GlobalPropertyId, concrete.ProductCategoryId);
            if (existing == null)
            {
                _dbSet.Add(concrete);
            }
            else
            {
                // The tracked copy is detached first because two tracked instances with the same
                // key would make EF Core throw when the caller's instance is attached.
                _context.Entry(existing).State = EntityState.Detached;
                // Modified marks every property for writing, so the stored row takes all values of
                // the passed instance.
                _context.Entry(concrete).State = EntityState.Modified;
            }
            _context.SaveChanges();
        }
    }

    public void Delete(long globalPropertyId, long categoryId)
    {
        var entity = Get(globalPropertyId, categoryId);
        if (entity != null)
            Delete(entity);
    }

    public void Delete(IProductCategoryProperty entity)
    {
        if (entity == null) throw new ArgumentNullException(nameof(entity));
        if (entity is ProductCategoryProperty concrete)
        {
            _dbSet.Remove(concrete);
            _context.SaveChanges();
        }
    }

    /// <summary>
    /// Rows are loaded and removed one by one, then saved in a single call; an unmatched category
    /// saves nothing.
    /// </summary>
    public void DeleteByCategory(long categoryId)
    {
        foreach (var item in GetByCategory(categoryId).OfType<ProductCategoryProperty>())
            _dbSet.Remove(item);
        _context.SaveChanges();
    }

    public void DeleteByProperty(long globalPropertyId)
    {
        foreach (var item in GetByProperty(globalPropertyId).OfType<ProductCategoryProperty>())
            _dbSet.Remove(item);
        _context.SaveChanges();
    }
}
