using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;

/// <summary>
/// Base class of ProductCategoryPropertyDto, so any member added or changed here also changes that
/// subclass.
/// </summary>
public class PropertyDto : IDto
{
    public long Id { get; set; }
    public DateTime Created { get; set; }
    public DateTime? Changed { get; set; }
    public string? ExtRef { get; set; }
    public DateTime? LastSynced { get; set; }
    public long SyncStateId { get; set; }
    public int SyncVersion { get; set; }
    public long? ParentPropertyId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Code { get; set; } = string.Empty;
    public string? Description { get; set; }
    public bool Transient { get; set; }
}
