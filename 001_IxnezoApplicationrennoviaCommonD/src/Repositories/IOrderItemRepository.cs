/*
 * Repository for order items. It has one single-row lookup by external reference and many filtered
 * queries by order, product, category, code, SKU, price, origin property or media.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories
{
    public interface IOrderItemRepository : IEntityRepository<IOrderItem>, IRepository
    {
        IOrderItem? GetByExtRef(string extRef, bool includeTransient = false);
        IQueryable<IOrderItem> GetByOrder(long orderId, bool includeTransient = false);
        IQueryable<IOrderItem> GetByProduct(long productId, bool includeTransient = false);
        IQueryable<IOrderItem> GetByCategory(long categoryId, bool includeTransient = false);
        /// <summary>
        /// Unlike IProductRepository, the code and SKU lookups here return queries, so several
        /// items may match one value.
        /// </summary>
        IQueryable<IOrderItem> GetByCode(string code, bool includeTransient = false);
        IQueryable<IOrderItem> GetBySKU(string sku, bool includeTransient = false);
        IQueryable<IOrderItem> GetByPriceRange(decimal minPrice, decimal maxPrice, bool includeTransient = false);
        IQueryable<IOrderItem> GetByOriginProperty(long originPropertyId, bool includeTransient = false);
        /// <summary>
        /// GetByThumbMedia and GetByRawMedia both take a media id and differ only in which media
        /// link they match.
        /// </summary>
        IQueryable<IOrderItem> GetByThumbMedia(long mediaId, bool includeTransient = false);
        IQueryable<IOrderItem> GetByRawMedia(long mediaId, bool includeTransient = false);
        IQueryable<IOrderItem> GetDeleted();
        IQueryable<IOrderItem> GetTransient();
    }
}
