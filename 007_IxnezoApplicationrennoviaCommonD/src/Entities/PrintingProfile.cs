using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    /// <summary>
    /// Paper, color and quality settings a print job refers to by PrintingProfileId.
    /// </summary>
    public class PrintingProfile : TrackedEntity, IPrintingProfile
    {
        [Required]
        [MaxLength(256)]
        public string Name { get; set; } = string.Empty;

        [MaxLength(512)]
        public string? Description { get; set; }

        /// <summary>
        /// Paper size and type are free text up to 64 characters, not enumerations.
        /// </summary>
        [Required]
        [MaxLength(64)]
        public string PaperSize { get; set; } = string.Empty;

        [Required]
        [MaxLength(64)]
        public string PaperType { get; set; } = string.Empty;

        [Required]
        public ColorMode ColorMode { get; set; }

        [Required]
        public PrintQuality Quality { get; set; }

        /// <summary>
        /// A single DPI value applies to both axes, unlike the separate values on Media.
        /// </summary>
        [Required]
        public int DPI { get; set; }
    }
}
