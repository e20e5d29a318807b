using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    /// <summary>
    /// A synced catalog product with optional parent, category and originating property.
    /// </summary>
    public class Product : SyncedEntity, IProduct
    {
        [Required]
        [MaxLength(256)]
        public string Name { get; set; } = string.Empty;

        [Required]
        [MaxLength(256)]
        public string Code { get; set; } = string.Empty;

        /// <summary>
        /// Null for a top-level product.
        /// </summary>
        public long? ParentProductId { get; set; }

        public long? ProductCategoryId { get; set; }

        public long? OriginPropertyId { get; set; }

        /// <summary>
        /// A thumbnail is required; raw media is optional.
        /// </summary>
        [Required]
        public long ThumbMediaId { get; set; }

        public long? RawMediaId { get; set; }

        [MaxLength(128)]
        public string? SKU { get; set; }

        [Required]
        public decimal Price { get; set; }

        [MaxLength(512)]
        public string? ShortDescription { get; set; }

        /// <summary>
        /// Description has no length limit, unlike the 512-character ShortDescription.
        /// </summary>
        public string? Description { get; set; }
    }
}
