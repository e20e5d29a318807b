using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Sync;

/// <summary>The shop's answer to a sync-session call.</summary>
public class SyncSessionResultDto : IDto
{
    public long SessionId { get; set; }
}
