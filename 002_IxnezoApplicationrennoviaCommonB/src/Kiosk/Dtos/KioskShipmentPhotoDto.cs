/*
 * Holds one photo of a kiosk shipment: its index, original file name, local original path,
 * optional thumbnail path, attachment id and copy count.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk.Dtos
{
    /// <summary>
    /// Per-photo state for one kiosk photo. The original is archived to a
    /// date-folder shared with the thumbnail; <see cref="AttachmentId"/> is
    /// populated only after handoff-drain lands a per-photo Media row.
    /// </summary>
    public class KioskShipmentPhotoDto : IDto
    {
        public int PhotoIndex { get; set; }
        public string OriginalFileName { get; set; } = string.Empty;
        public string LocalOriginalPath { get; set; } = string.Empty;
        public string? ThumbnailPath { get; set; }
        /// <summary>
        /// A non-nullable long, so before handoff-drain it reads as 0 unless a producer sets it.
        /// </summary>
        public long AttachmentId { get; set; }
        public int Copies { get; set; }
    }
}
