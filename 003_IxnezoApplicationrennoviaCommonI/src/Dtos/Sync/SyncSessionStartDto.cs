/*
 * Carries the optional type, direction and PmnfSessionId sent when opening a sync session.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Sync;

/// <summary>Opens a sync session.</summary>
public class SyncSessionStartDto : IDto
{
    public string? Type { get; set; }
    public string? Direction { get; set; }
    public long? PmnfSessionId { get; set; }
}
