using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;

/// <summary>
/// Implements IDto, so it must keep a public parameterless constructor to be usable with
/// IValueResult and IValuesResult.
/// </summary>
public class MediaCategoryDto : IDto
{
    public long Id { get; set; }
    public DateTime Created { get; set; }
    public DateTime? Changed { get; set; }
    public string? ExtRef { get; set; }
    public DateTime? LastSynced { get; set; }
    public long SyncStateId { get; set; }
    public int SyncVersion { get; set; }
    public long? ParentMediaCategoryId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Code { get; set; } = string.Empty;
    public bool Transient { get; set; }
}
