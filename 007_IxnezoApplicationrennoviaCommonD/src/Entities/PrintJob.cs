using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using System;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    /// <summary>
    /// A batch of media printed with one printing profile, with progress counters.
    /// </summary>
    public class PrintJob : TrackedEntity, IPrintJob
    {
        [Required]
        [MaxLength(256)]
        public string Name { get; set; } = string.Empty;

        [Required]
        public long PrintingProfileId { get; set; }

        [MaxLength(512)]
        public string? Description { get; set; }

        [Required]
        public PrintJobStatus Status { get; set; }

        /// <summary>
        /// PrintedMedia counts progress against TotalMedia; no limit here keeps it from exceeding
        /// the total.
        /// </summary>
        [Required]
        public int TotalMedia { get; set; }

        [Required]
        public int PrintedMedia { get; set; }

        /// <summary>
        /// Null until the job starts or finishes.
        /// </summary>
        public DateTime? StartedAt { get; set; }

        public DateTime? CompletedAt { get; set; }

        public string? ErrorMessage { get; set; }
    }
}
