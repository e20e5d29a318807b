using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using IProduct = Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.IProduct;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories;

/// <summary>
/// Repository for products; lookups skip deleted rows and apply the transient filter unless
/// includeTransient is set.
/// </summary>
public class ProductRepository : SyncedEntityRepository<Product>, IProductRepository
{
    public ProductRepository(RennoViaDbContext context) : base(context)
    {
    }

    public override Product New() => new();

    IProduct IEntityRepository<IProduct>.New() => New();

    IProduct? IEntityRepository<IProduct>.Get(long id) => Get(id);

    IQueryable<IProduct> IEntityRepository<IProduct>.GetMore(IEnumerable<long> ids, Paging paging, bool includeTransient)
        => GetMore(ids, paging, includeTransient);

    IQueryable<IProduct> IEntityRepository<IProduct>.Query(Paging paging, bool includeTransient)
        => Query(paging, includeTransient);

    /// <summary>
    /// The cast assumes the entity is a Product from this layer; other IProduct implementations
    /// throw InvalidCastException.
    /// </summary>
    void IEntityRepository<IProduct>.Update(IProduct entity) => Update((Product)entity);

    void IEntityRepository<IProduct>.Delete(IProduct entity) => Delete((Product)entity);

    public IProduct? GetByCode(string code, bool includeTransient = false)
    {
        // Blank input short-circuits to null, so an empty code never matches.
        if (string.IsNullOrWhiteSpace(code)) return null;

        return ApplyTransientFilter(_dbSet
                .Where(p => p.Code == code && !p.Deleted), includeTransient)
            .FirstOrDefault();
    }

    public IProduct? GetBySKU(string sku, bool includeTransient = false)
    {
        // Same rule as for codes: a blank SKU returns null without a database round trip.
        if (string.IsNullOrWhiteSpace(sku)) return null;

        // With duplicate SKUs, FirstOrDefault returns whichever row the database yields first, as
        // no ordering is applied.
        return ApplyTransientFilter(_dbSet
                .Where(p => p.SKU == sku && !p.Deleted), includeTransient)
            .FirstOrDefault();
    }

    public IProduct? GetByExtRef(string extRef, bool includeTransient = false)
    {
        if (string.IsNullOrWhiteSpace(extRef)) return null;

        return ApplyTransientFilter(_dbSet
                .Where(p => p.ExtRef == extRef && !p.Deleted), includeTransient)
            .FirstOrDefault();
    }

    public IQueryable<IProduct> GetByCategory(long categoryId, bool includeTransient = false)
        => ApplyTransientFilter(_dbSet
            .Where(p => p.ProductCategoryId == categoryId && !p.Deleted), includeTransient);

    /// <summary>
    /// Returns direct variants of one parent only, not variants of variants.
    /// </summary>
    public IQueryable<IProduct> GetVariants(long parentProductId, bool includeTransient = false)
        => ApplyTransientFilter(_dbSet
            .Where(p => p.ParentProductId == parentProductId && !p.Deleted), includeTransient);

    public IQueryable<IProduct> GetByOriginProperty(long originPropertyId, bool includeTransient = false)
        => ApplyTransientFilter(_dbSet
            .Where(p => p.OriginPropertyId == originPropertyId && !p.Deleted), includeTransient);

    /// <summary>
    /// Both bounds are inclusive: with minPrice 10 and maxPrice 20, prices 10 and 20 are returned.
    /// When minPrice exceeds maxPrice the result is empty rather than an error.
    /// </summary>
    public IQueryable<IProduct> GetByPriceRange(decimal minPrice, decimal maxPrice, bool includeTransient = false)
        => ApplyTransientFilter(_dbSet
            .Where(p => p.Price >= minPrice && p.Price <= maxPrice && !p.Deleted), includeTransient);

    IQueryable<IProduct> IProductRepository.GetDeleted() => GetDeleted();

    IQueryable<IProduct> IProductRepository.GetTransient() => GetTransient();
}
