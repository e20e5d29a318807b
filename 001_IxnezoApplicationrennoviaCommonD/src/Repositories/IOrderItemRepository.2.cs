using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

/// <summary>
/// Lookups by the product, category, media and property an item references.
/// </summary>
public interface IOrderItemRepository : IEntityRepository<IOrderItem>, IRepository
{
    // Query operations
    IOrderItem? GetByExtRef(string extRef, bool includeTransient = false);

    IQueryable<IOrderItem> GetByOrder(long orderId, bool includeTransient = false);

    IQueryable<IOrderItem> GetByProduct(long productId, bool includeTransient = false);

    IQueryable<IOrderItem> GetByCategory(long categoryId, bool includeTransient = false);

    IQueryable<IOrderItem> GetByCode(string code, bool includeTransient = false);

    IQueryable<IOrderItem> GetBySKU(string sku, bool includeTransient = false);

    /// <summary>
    /// The price bounds are passed to the implementation as given; how it treats the ends of the
    /// range is its own rule.
    /// </summary>
    IQueryable<IOrderItem> GetByPriceRange(decimal minPrice, decimal maxPrice, bool includeTransient = false);

    IQueryable<IOrderItem> GetByOriginProperty(long originPropertyId, bool includeTransient = false);

    IQueryable<IOrderItem> GetByThumbMedia(long mediaId, bool includeTransient = false);

    IQueryable<IOrderItem> GetByRawMedia(long mediaId, bool includeTransient = false);

    IQueryable<IOrderItem> GetDeleted();

    IQueryable<IOrderItem> GetTransient();
}
