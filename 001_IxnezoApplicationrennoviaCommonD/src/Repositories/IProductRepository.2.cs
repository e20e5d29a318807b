using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

/// <summary>
/// Code, SKU and ExtRef each identify at most one product.
/// </summary>
public interface IProductRepository : IEntityRepository<IProduct>, IRepository
{
    // Query operations
    IProduct? GetByCode(string code, bool includeTransient = false);

    IProduct? GetBySKU(string sku, bool includeTransient = false);

    IProduct? GetByExtRef(string extRef, bool includeTransient = false);

    IQueryable<IProduct> GetByCategory(long categoryId, bool includeTransient = false);

    /// <summary>
    /// Products whose parent is the given product.
    /// </summary>
    IQueryable<IProduct> GetVariants(long parentProductId, bool includeTransient = false);

    IQueryable<IProduct> GetByOriginProperty(long originPropertyId, bool includeTransient = false);

    IQueryable<IProduct> GetByPriceRange(decimal minPrice, decimal maxPrice, bool includeTransient = false);

    IQueryable<IProduct> GetDeleted();

    IQueryable<IProduct> GetTransient();
}
