using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    /// <summary>
    /// Metadata for a stored image file; size, dimensions and resolution are plain integers.
    /// </summary>
    public class Media : SyncedEntity, IMedia
    {
        [Required]
        [MaxLength(256)]
        public string Name { get; set; } = string.Empty;

        [Required]
        [MaxLength(512)]
        public string FileName { get; set; } = string.Empty;

        [Required]
        [MaxLength(1024)]
        public string StoragePath { get; set; } = string.Empty;

        /// <summary>
        /// Null when the media was not derived from another media record.
        /// </summary>
        public long? SourceMediaId { get; set; }

        public long? MediaCategoryId { get; set; }

        /// <summary>
        /// FileSize is an int, so files over about 2 GB cannot be represented.
        /// </summary>
        [Required]
        public int FileSize { get; set; }

        [Required]
        public int Width { get; set; }

        [Required]
        public int Height { get; set; }

        [Required]
        public int ColorDepth { get; set; }

        /// <summary>
        /// Horizontal and vertical resolution are stored separately and may differ.
        /// </summary>
        [Required]
        public int DpiW { get; set; }

        [Required]
        public int DpiH { get; set; }

        [Required]
        public bool IsRaw { get; set; }

        [Required]
        public bool IsWatermarked { get; set; }
    }
}
