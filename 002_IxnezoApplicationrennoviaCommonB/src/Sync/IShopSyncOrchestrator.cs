using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Health;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Sync;

/// <summary>
/// Orchestrates the sync between the upstream shop backend and this
/// installation's domain tables.
/// </summary>
public interface IShopSyncOrchestrator : IService, IDisposable
{
    /// <summary>Connection test against the shop backend.</summary>
    Task<IValueResult<PingDto>> TestConnectionAsync(CancellationToken ct = default);

    /// <summary>Runs the sync in the given <paramref name="direction"/> and
    /// returns a summary.</summary>
    Task<IValueResult<ShopSyncSummaryDto>> RunAsync(SyncDirection direction = SyncDirection.Bidirectional, CancellationToken ct = default);

    /// <summary>Status snapshot of the sync.</summary>
    ShopSyncStatusDto GetStatus();

    /// <summary>Raised to report sync progress.</summary>
    event EventHandler<ShopSyncProgressEventArgs>? Progress;
}
