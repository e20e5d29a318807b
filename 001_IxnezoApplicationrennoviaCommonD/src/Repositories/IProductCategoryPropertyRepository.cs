using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

/// <summary>
/// Keyed by global property and category together, in that argument order for Get and Delete.
/// </summary>
public interface IProductCategoryPropertyRepository : IRepository
{
    // Instanciate a new ProductCategoryProperty
    IProductCategoryProperty New();

    // Get ProductCategoryProperty by composite superkey
    IProductCategoryProperty? Get(long globalPropertyId, long categoryId, bool includeTransient = false);

    // Get all ProductCategoryProperties for a ProductCategory
    IQueryable<IProductCategoryProperty> GetByCategory(long categoryId, bool includeTransient = false);

    // Get all ProductCategoryProperties for a GlobalProperty
    IQueryable<IProductCategoryProperty> GetByProperty(long globalPropertyId, bool includeTransient = false);

    // Get ProductCategoryProperties filtered by price range
    IQueryable<IProductCategoryProperty> GetByPriceRange(decimal minPrice, decimal maxPrice, bool includeTransient = false);

    // Query ProductCategoryProperties with filtering/paging
    IQueryable<IProductCategoryProperty> Query(IPaging paging, bool includeTransient = false);

    // Create or update a ProductCategoryProperty
    void Update(IProductCategoryProperty entity);

    // Delete ProductCategoryProperty by composite superkey
    void Delete(long globalPropertyId, long categoryId);

    // Delete a ProductCategoryProperty by its instance
    void Delete(IProductCategoryProperty entity);

    // Delete all ProductCategoryProperties for a ProductCategory
    void DeleteByCategory(long categoryId);

    // Delete all ProductCategoryProperties for a GlobalProperty
    void DeleteByProperty(long globalPropertyId);
}
