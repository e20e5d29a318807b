using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;

/// <summary>
/// Has no ExtRef, LastSynced, SyncStateId or SyncVersion, matching IPrintingProfile, which does not
/// extend ISyncedEntity.
/// </summary>
public class PrintingProfileDto : IDto
{
    public long Id { get; set; }
    public DateTime Created { get; set; }
    public DateTime? Changed { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string PaperSize { get; set; } = string.Empty;
    public string PaperType { get; set; } = string.Empty;
    public ColorMode ColorMode { get; set; }
    public PrintQuality Quality { get; set; }
    public int DPI { get; set; }
}
