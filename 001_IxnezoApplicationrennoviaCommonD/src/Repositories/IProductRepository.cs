/*
 * Repository for products. It offers single lookups by code, SKU or external reference, category
 * and parent-child queries, and a tree-depth check for a given parent.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories
{
    public interface IProductRepository : IEntityRepository<IProduct>, IRepository
    {
        IProduct? GetByCode(string code, bool includeTransient = false);
        IProduct? GetBySKU(string sku, bool includeTransient = false);
        IProduct? GetByExtRef(string extRef, bool includeTransient = false);
        IQueryable<IProduct> GetByCategory(long categoryId, bool includeTransient = false);
        IQueryable<IProduct> GetChildren(long parentId, bool includeTransient = false);
        IQueryable<IProduct> GetRoots(bool includeTransient = false);
        IQueryable<IProduct> GetDeleted();
        IQueryable<IProduct> GetTransient();
        /// <summary>
        /// Accepts null, matching the nullable ParentProductId on IProduct.
        /// </summary>
        bool ValidateTreeDepth(long? parentProductId);
    }
}
