/*
 * Print job header that points to one printing profile and tracks status, progress counts and
 * timing. The media to print are IPrintJobMedia rows keyed by PrintJobId.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities
{
    public interface IPrintJob : IIdEntity, IBaseEntity, ITrackedEntity
    {
        long PrintingProfileId { get; set; }
        string? Name { get; set; }
        string? Description { get; set; }
        PrintJobStatus Status { get; set; }
        int TotalMedia { get; set; }
        int PrintedMedia { get; set; }
        DateTime? StartedAt { get; set; }
        DateTime? CompletedAt { get; set; }
        string? ErrorMessage { get; set; }
    }
}
