namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Sync;

using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Health;

/// <summary>
/// Shop synchronisation; direction defaults to Both.
/// </summary>
public interface IShopSyncOrchestrator : IService
{
    /// <summary>
    /// Checks that the shop is reachable without running a sync.
    /// </summary>
    Task<IValueResult<PingDto>> TestConnectionAsync(CancellationToken ct = default);
    Task<IValueResult<ShopSyncSummaryDto>> RunAsync(SyncDirection direction = SyncDirection.Both, CancellationToken ct = default);
    ShopSyncStatusDto GetStatus();
    /// <summary>
    /// Raised while RunAsync runs.
    /// </summary>
    event EventHandler<ShopSyncProgressEventArgs> Progress;
}
