/*
 * Product record with identity, tracking and sync fields from the base interfaces. The parent,
 * category, origin property and raw media links are nullable, while ThumbMediaId is required.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities
{
    public interface IProduct : IIdEntity, IBaseEntity, ITrackedEntity, ISyncedEntity
    {
        long? ParentProductId { get; set; }
        long? ProductCategoryId { get; set; }
        long? OriginPropertyId { get; set; }
        long ThumbMediaId { get; set; }
        long? RawMediaId { get; set; }
        string? Name { get; set; }
        string? Code { get; set; }
        string? SKU { get; set; }
        decimal Price { get; set; }
        string? ShortDescription { get; set; }
        string? Description { get; set; }
    }
}
