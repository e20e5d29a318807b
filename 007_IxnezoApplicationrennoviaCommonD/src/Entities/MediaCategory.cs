using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    /// <summary>
    /// A synced category for media that can nest under another category.
    /// </summary>
    public class MediaCategory : SyncedEntity, IMediaCategory
    {
        [Required]
        [MaxLength(256)]
        public string Name { get; set; } = string.Empty;

        [Required]
        [MaxLength(256)]
        public string Code { get; set; } = string.Empty;

        /// <summary>
        /// Null marks a top-level category.
        /// </summary>
        public long? ParentMediaCategoryId { get; set; }
    }
}
