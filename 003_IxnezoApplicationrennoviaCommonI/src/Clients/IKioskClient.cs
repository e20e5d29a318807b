/*
 * Moves a kiosk aggregation through the shop by its string key. It can be reserved, finalized with
 * uploaded photos, read in a batch of statuses, then marked staged or failed, or abandoned. It is
 * reached as IShopSyncClient.Kiosk.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Kiosk;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

/// <summary>Kiosk capture aggregations, keyed by their aggregation key.</summary>
public interface IKioskClient
{
    /// <summary>A key the shop already holds fails with code 6205.</summary>
    Task<IValueResult<KioskAggregationDto>> ReserveAggregationAsync(KioskAggregationReserveDto body, CancellationToken ct = default);

    /// <summary>
    /// Each photo is a KioskPhotoCreateDto, the same type KioskStatusDto.Photos returns with the
    /// confirmed copies.
    /// </summary>
    Task<IValueResult<KioskAggregationDto>> FinalizeAggregationAsync(string aggKey, IReadOnlyList<KioskPhotoCreateDto> photos,
        CancellationToken ct = default);

    /// <summary>
    /// One call covers many keys, so the result is a list of statuses.
    /// </summary>
    Task<IValuesResult<KioskStatusDto>> GetStatusesAsync(IReadOnlyList<string> aggKeys, CancellationToken ct = default);

    Task<IValueResult<KioskAckDto>> MarkStagedAsync(string aggKey, CancellationToken ct = default);

    /// <summary>
    /// The reason and expectedStatus parameters share their names with the fields of KioskFailDto.
    /// </summary>
    Task<IValueResult<KioskAckDto>> MarkFailedAsync(string aggKey, string reason, string? expectedStatus,
        CancellationToken ct = default);

    Task<IValueResult<KioskAckDto>> AbandonAsync(string aggKey, CancellationToken ct = default);

    Task<IValueResult<KioskAggregationDto>> GetAsync(string aggKey, CancellationToken ct = default);
}
