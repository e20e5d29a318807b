using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    /// <summary>
    /// One row per media in a job; the composite key means a media appears at most once per job,
    /// with repeats expressed through Copies.
    /// </summary>
    [PrimaryKey(nameof(PrintJobId), nameof(MediaId))]
    public class PrintJobMedia : BaseEntity, IPrintJobMedia
    {
        [Required]
        public long PrintJobId { get; set; }

        [Required]
        public long MediaId { get; set; }

        /// <summary>
        /// Sequence sets print order within the job; uniqueness is not enforced by the key.
        /// </summary>
        [Required]
        public int Sequence { get; set; }

        [Required]
        public int Copies { get; set; }

        [Required]
        public PrintJobMediaStatus Status { get; set; }
    }
}
