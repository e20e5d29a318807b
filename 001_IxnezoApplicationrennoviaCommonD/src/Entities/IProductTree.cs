/*
 * Product tree node: a nullable parent id permits top-level nodes, and each node references one
 * product category.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities
{
    public interface IProductTree : IIdEntity, IBaseEntity, ITrackedEntity
    {
        long? ParentProductTreeId { get; set; }
        long ProductCategoryId { get; set; }
    }
}
