/*
 * Pairs a global property with a product category and a price. It lacks IIdEntity, so it carries
 * no Id.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities
{
    public interface IProductCategoryProperty : IBaseEntity
    {
        long GlobalPropertyId { get; set; }
        long ProductCategoryId { get; set; }
        decimal Price { get; set; }
    }
}
