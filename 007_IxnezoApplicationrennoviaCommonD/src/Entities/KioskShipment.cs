/*
 * Holds the stored state of one kiosk photo shipment on top of the TrackedEntity base;
 * data-annotation validation checks the [Required] members, while the two nullable times, the
 * error text and the purge stamp may stay null.
 */
using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using System;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    /// <summary>
    /// One kiosk photo shipment, found by its unique AggregationKey.
    /// </summary>
    public class KioskShipment : TrackedEntity, IKioskShipment
    {
        /// <summary>
        /// The strings start empty, and [Required] rejects empty strings by default, so
        /// AggregationKey, ArchiveFolderPath and ConfirmUrl must be set before validation passes.
        /// </summary>
        [Required]
        public string AggregationKey { get; set; } = string.Empty;

        [Required]
        public KioskShipmentStatus Status { get; set; }

        [Required]
        public string ArchiveFolderPath { get; set; } = string.Empty;

        /// <summary>
        /// [Required] checks only for null, so a PhotoCount or Attempts of 0 still validates.
        /// </summary>
        [Required]
        public int PhotoCount { get; set; }

        [Required]
        public string ConfirmUrl { get; set; } = string.Empty;

        public DateTime? ConfirmedAt { get; set; }

        public DateTime? StagedAt { get; set; }

        [Required]
        public int Attempts { get; set; }

        public string? LastDrainError { get; set; }

        [Required]
        public bool IsAcknowledged { get; set; }

        public DateTime? ArchivePurgedAt { get; set; }
    }
}
