/*
 * Searches the shop's sync log with a SyncLogQueryDto and an IPaging, returning one page of
 * entries; reached as IShopSyncClient.SyncLog.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Sync;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

/// <summary>Read-only search of the shop's sync log.</summary>
public interface ISyncLogClient
{
    Task<IValuesResult<SyncLogEntryDto>> QueryAsync(SyncLogQueryDto query, IPaging paging, CancellationToken ct = default);
}
