using System.Linq;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

/// <summary>
/// Queries come back as IQueryable, so filters and paging added by callers compose into one query
/// that runs only when enumerated.
/// </summary>
public interface ISyncSessionRepository : IEntityRepository<ISyncSession>
{
    IQueryable<ISyncSession> GetByStatus(SyncStatus status);
    IQueryable<ISyncSession> GetByType(SyncType syncType);
    IQueryable<ISyncSession> GetByDirection(SyncDirection direction);
    /// <summary>
    /// Returns a single session rather than a query, so callers get the materialized result
    /// directly.
    /// </summary>
    ISyncSession GetLatest();
}
