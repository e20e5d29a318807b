using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

/// <summary>
/// Links a synced entity to the session that last touched it, through SessionId.
/// </summary>
public interface ISyncState : IIdEntity, ITrackedEntity
{
    long SessionId { get; set; }
    SyncStatus Status { get; set; }
    string? ErrorMessage { get; set; }
}
