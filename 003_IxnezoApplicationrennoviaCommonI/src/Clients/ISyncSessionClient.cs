/*
 * Starts a server-side sync session and later commits or rolls it back by its id; reached as
 * IShopSyncClient.SyncSessions.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Sync;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

/// <summary>Server-side sync sessions.</summary>
public interface ISyncSessionClient
{
    Task<IValueResult<SyncSessionResultDto>> StartAsync(SyncSessionStartDto start, CancellationToken ct = default);

    /// <summary>
    /// sessionId is a long, the same type ISyncSessionScope.SessionId exposes.
    /// </summary>
    Task<IValueResult<SyncSessionResultDto>> CommitAsync(long sessionId, CancellationToken ct = default);

    Task<IValueResult<SyncSessionResultDto>> RollbackAsync(long sessionId, CancellationToken ct = default);
}
