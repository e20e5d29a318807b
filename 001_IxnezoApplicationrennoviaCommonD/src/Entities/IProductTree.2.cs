using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

/// <summary>
/// A null ParentProductTreeId marks a root node of the tree.
/// </summary>
public interface IProductTree : IIdEntity, ITrackedEntity
{
    // Superkey
    long? ParentProductTreeId { get; set; }
    long ProductCategoryId { get; set; }
}
