using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk.Dtos;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk;

/// <summary>
/// Orchestrator for the kiosk shipment workflow: create shipments from the
/// selected photos, drain confirmed shipments, surface shipments that need
/// attention, and purge archives.
/// </summary>
public interface IKioskShipmentService
{
    /// <summary>
    /// Creates a shipment from <paramref name="selectedFilePaths"/>, reporting
    /// progress through <paramref name="progress"/>, and returns the shipment.
    /// </summary>
    System.Threading.Tasks.Task<IValueResult<KioskShipmentDto>> CreateShipmentAsync(
        System.Collections.Generic.IReadOnlyList<string> selectedFilePaths,
        System.IProgress<KioskProgressDto>? progress,
        System.Threading.CancellationToken ct = default);

    /// <summary>
    /// Background drain of every confirmed shipment. Returns the number processed.
    /// </summary>
    System.Threading.Tasks.Task<IValueResult<ValueDto<int>>> DrainConfirmedAsync(
        System.Threading.CancellationToken ct = default);

    /// <summary>
    /// Returns every kiosk shipment that the operator should be aware of.
    /// </summary>
    System.Threading.Tasks.Task<IValuesResult<KioskShipmentDto>> GetAttentionShipmentsAsync(
        System.Threading.CancellationToken ct = default);

    /// <summary>
    /// Operator-acknowledge: clears the attention flag on a shipment.
    /// </summary>
    System.Threading.Tasks.Task<IResult> AcknowledgeAsync(
        long shipmentId,
        System.Threading.CancellationToken ct = default);

    /// <summary>Count of shipments that would appear in
    /// <see cref="GetAttentionShipmentsAsync"/>.</summary>
    System.Threading.Tasks.Task<IValueResult<ValueDto<int>>> GetAttentionCountAsync(
        System.Threading.CancellationToken ct = default);

    /// <summary>
    /// Archive cleanup. Deletes archive folders older than
    /// <see cref="IKioskOptions.ArchiveRetentionDays"/>.
    /// </summary>
    System.Threading.Tasks.Task<IValueResult<ValueDto<int>>> PurgeArchivesAsync(
        System.Threading.CancellationToken ct = default);
}
