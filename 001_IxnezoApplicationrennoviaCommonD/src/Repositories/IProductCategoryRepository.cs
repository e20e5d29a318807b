/*
 * Repository for product categories. It offers single lookups by code or external reference and
 * queries by protection level, visual style, activity or expiry.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories
{
    public interface IProductCategoryRepository : IEntityRepository<IProductCategory>, IRepository
    {
        IProductCategory? GetByCode(string code, bool includeTransient = false);
        IProductCategory? GetByExtRef(string extRef, bool includeTransient = false);
        /// <summary>
        /// Filters on ProtectionLevel, not on the ProtectionMethods flags.
        /// </summary>
        IQueryable<IProductCategory> GetByProtectionLevel(ProtectionLevel level, bool includeTransient = false);
        IQueryable<IProductCategory> GetActive(bool includeTransient = false);
        IQueryable<IProductCategory> GetExpired(bool includeTransient = false);
        /// <summary>
        /// Takes a single VisualStyle value, such as Both (3).
        /// </summary>
        IQueryable<IProductCategory> GetByStyle(VisualStyle style, bool includeTransient = false);
        IQueryable<IProductCategory> GetDeleted();
        IQueryable<IProductCategory> GetTransient();
    }
}
