using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using IProductCategory = Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.IProductCategory;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories;

/// <summary>
/// Repository for product categories; the explicit interface members adapt the entity-typed base
/// methods to IProductCategory so callers can work against the interface alone.
/// </summary>
public class ProductCategoryRepository : SyncedEntityRepository<ProductCategory>, IProductCategoryRepository
{
    public ProductCategoryRepository(RennoViaDbContext context) : base(context)
    {
    }

    public override ProductCategory New() => new();

    IProductCategory IEntityRepository<IProductCategory>.New() => New();

    IProductCategory? IEntityRepository<IProductCategory>.Get(long id) => Get(id);

    IQueryable<IProductCategory> IEntityRepository<IProductCategory>.GetMore(IEnumerable<long> ids, Paging paging, bool includeTransient)
        => GetMore(ids, paging, includeTransient);

    IQueryable<IProductCategory> IEntityRepository<IProductCategory>.Query(Paging paging, bool includeTransient)
        => Query(paging, includeTransient);

    /// <summary>
    /// The cast assumes the interface instance came from this repository; any other
    /// IProductCategory implementation throws InvalidCastException.
    /// </summary>
    void IEntityRepository<IProductCategory>.Update(IProductCategory entity) => Update((ProductCategory)entity);

    void IEntityRepository<IProductCategory>.Delete(IProductCategory entity) => Delete((ProductCategory)entity);

    public IProductCategory? GetByCode(string code, bool includeTransient = false)
    {
        // Null, empty or whitespace codes return null without querying, so a blank code never
        // matches a category with an empty code.
        if (string.IsNullOrWhiteSpace(code)) return null;

        // Deleted categories are always excluded here; includeTransient only controls the
        // transient filter. If several rows share a code, FirstOrDefault returns an arbitrary one
        // since no order is given.
        return ApplyTransientFilter(_dbSet
                .Where(c => c.Code == code && !c.Deleted), includeTransient)
            .FirstOrDefault();
    }

    public IQueryable<IProductCategory> GetByProtectionLevel(ProtectionLevel level, bool includeTransient = false)
        => ApplyTransientFilter(_dbSet
            .Where(c => c.ProtectionLevel == level && !c.Deleted), includeTransient);

    public IProductCategory? GetByExtRef(string extRef, bool includeTransient = false)
    {
        if (string.IsNullOrWhiteSpace(extRef)) return null;

        return ApplyTransientFilter(_dbSet
                .Where(c => c.ExtRef == extRef && !c.Deleted), includeTransient)
            .FirstOrDefault();
    }

    public IQueryable<IProductCategory> GetActiveCampaigns(bool includeTransient = false)
    {
        // The cutoff is taken once in UTC, so EndOfCampaign must be stored in UTC for the
        // comparison to hold; a campaign ending exactly now counts as over.
        var now = DateTime.UtcNow;
        return ApplyTransientFilter(_dbSet
            .Where(c => c.EndOfCampaign != null && c.EndOfCampaign > now && !c.Deleted), includeTransient);
    }

    IQueryable<IProductCategory> IProductCategoryRepository.GetDeleted() => GetDeleted();

    IQueryable<IProductCategory> IProductCategoryRepository.GetTransient() => GetTransient();
}
