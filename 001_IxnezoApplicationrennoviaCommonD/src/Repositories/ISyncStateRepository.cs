using System.Linq;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

public interface ISyncStateRepository : IEntityRepository<ISyncState>
{
    /// <summary>
    /// Takes the session's numeric id instead of an ISyncSession, so callers can query states
    /// without loading the session itself.
    /// </summary>
    IQueryable<ISyncState> GetBySession(long sessionId);
    /// <summary>
    /// Uses the same SyncStatus enum as sessions.
    /// </summary>
    IQueryable<ISyncState> GetByStatus(SyncStatus status);
}
