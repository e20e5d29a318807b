using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

public interface IMediaCategory : IIdEntity, IBaseEntity, ITrackedEntity, ISyncedEntity
{
    /// <summary>
    /// Nullable, so a category can exist without a parent.
    /// </summary>
    long? ParentMediaCategoryId { get; set; }
    string Name { get; set; }
    string Code { get; set; }
}
