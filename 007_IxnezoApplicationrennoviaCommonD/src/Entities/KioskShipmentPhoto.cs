/*
 * Entity for a single photo within a kiosk shipment, holding its file name, local path, optional
 * thumbnail, attachment link and copy count, validated through data annotations.
 */
using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    /// <summary>
    /// One photo of a kiosk shipment, found by ShipmentId and PhotoIndex.
    /// </summary>
    public class KioskShipmentPhoto : TrackedEntity, IKioskShipmentPhoto
    {
        [Required]
        public long ShipmentId { get; set; }

        [Required]
        public int PhotoIndex { get; set; }

        [Required]
        public string OriginalFileName { get; set; } = string.Empty;

        [Required]
        public string LocalOriginalPath { get; set; } = string.Empty;

        public string? ThumbnailPath { get; set; }

        [Required]
        public long AttachmentId { get; set; }

        /// <summary>
        /// [Required] never fails on an int, so a Copies of 0 validates; an empty OriginalFileName
        /// or LocalOriginalPath does not.
        /// </summary>
        [Required]
        public int Copies { get; set; }
    }
}
