using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;

/// <summary>
/// Has no sync fields, matching IPrintJob, which does not extend ISyncedEntity.
/// </summary>
public class PrintJobDto : IDto
{
    public long Id { get; set; }
    public DateTime Created { get; set; }
    public DateTime? Changed { get; set; }
    public long PrintingProfileId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public PrintJobStatus Status { get; set; }
    public int TotalMedia { get; set; }
    public int PrintedMedia { get; set; }
    /// <summary>
    /// StartedAt and CompletedAt are null on a new DTO until they are set.
    /// </summary>
    public DateTime? StartedAt { get; set; }
    public DateTime? CompletedAt { get; set; }
    public string? ErrorMessage { get; set; }
}
