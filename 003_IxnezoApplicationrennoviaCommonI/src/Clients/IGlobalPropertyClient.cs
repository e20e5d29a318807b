/*
 * Lists global properties a page at a time and deletes one term by its shop id; reached as
 * IShopSyncClient.GlobalProperties.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.GlobalProperties;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

/// <summary>Global-property master data.</summary>
public interface IGlobalPropertyClient
{
    Task<IValuesResult<GlobalPropertySyncDto>> GetAsync(IPaging paging, CancellationToken ct = default);

    /// <summary>
    /// Deletes by a term's shop id; this client offers no create or update.
    /// </summary>
    Task<IValueResult<DeleteResultDto>> DeleteTermAsync(long termWpId, CancellationToken ct = default);
}
