/*
 * Describes one kiosk photo shipment: its id, aggregation key, status, archive folder, photo
 * count, confirm and staging times, drain attempts and last error, acknowledgement flag, creation
 * time, confirm URL and photo rows. Photos is get-only and starts empty. PhotoCount is a separate
 * field, and nothing in this type keeps the two in step.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk.Dtos
{
    /// <summary>
    /// Scan-first kiosk shipment. <see cref="Photos"/> carries per-photo
    /// source + thumbnail paths; <see cref="PhotoCount"/> is the count and
    /// exists separately so list queries and the About overlay can render
    /// the count without materializing the photo collection.
    /// </summary>
    public class KioskShipmentDto : IDto
    {
        public long Id { get; set; }
        public string AggregationKey { get; set; } = string.Empty;
        public KioskShipmentStatus Status { get; set; }
        public string ArchiveFolderPath { get; set; } = string.Empty;

        /// <summary>Number of photos attached to this shipment.</summary>
        public int PhotoCount { get; set; }

        /// <summary>
        /// These are nullable, unlike Created, so they can be absent. Created always carries a
        /// value, which is DateTime.MinValue if it is never set.
        /// </summary>
        public DateTime? ConfirmedAt { get; set; }
        public DateTime? StagedAt { get; set; }
        public int Attempts { get; set; }
        public string? LastDrainError { get; set; }
        public bool IsAcknowledged { get; set; }
        public DateTime Created { get; set; }

        public string ConfirmUrl { get; set; } = string.Empty;

        /// <summary>
        /// Per-photo originals and thumbnails, ordered by
        /// <see cref="KioskShipmentPhotoDto.PhotoIndex"/>. The photo path is
        /// owned by <c>KioskShipment</c> and not exposed separately.
        /// </summary>
        public List<KioskShipmentPhotoDto> Photos { get; } = new();
    }
}
