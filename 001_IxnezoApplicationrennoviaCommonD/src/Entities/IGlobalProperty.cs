using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

/// <summary>
/// Declares the same property members as PropertyDto, which does not implement this interface.
/// </summary>
public interface IGlobalProperty : IIdEntity, IBaseEntity, ITrackedEntity, ISyncedEntity
{
    long? ParentPropertyId { get; set; }
    string Name { get; set; }
    string Code { get; set; }
    string? Description { get; set; }
}
