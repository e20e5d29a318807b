using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using System;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    /// <summary>
    /// A queued request to write an order item's print status elsewhere, with retry bookkeeping.
    /// </summary>
    public class PrintStatusWriteQueueRow : TrackedEntity, IPrintStatusWriteQueueRow
    {
        [Required]
        public long OrderItemId { get; set; }

        /// <summary>
        /// OrderWpId and ItemWpId are stored next to OrderItemId so the write can run without
        /// loading the order item.
        /// </summary>
        [Required]
        public long OrderWpId { get; set; }

        [Required]
        public long ItemWpId { get; set; }

        [Required]
        public PrintStatusEnum TargetStatus { get; set; }

        [Required]
        public DateTime Enqueued { get; set; }

        [Required]
        [MaxLength(32)]
        public string Source { get; set; } = string.Empty;

        /// <summary>
        /// Attempts counts tries so far; LastError holds the most recent failure, truncated at 1024
        /// characters.
        /// </summary>
        [Required]
        public int Attempts { get; set; }

        [MaxLength(1024)]
        public string? LastError { get; set; }

        /// <summary>
        /// State tracks where the row is in the queue's lifecycle.
        /// </summary>
        [Required]
        public PrintStatusWriteQueueState State { get; set; }
    }
}
