using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    /// <summary>
    /// A line of an order copied from a product, so its name, code and price can differ from the
    /// product later.
    /// </summary>
    public class OrderItem : SyncedEntity, IOrderItem
    {
        /// <summary>
        /// Nullable, so an item can exist without an order.
        /// </summary>
        public long? OrderId { get; set; }

        public long? ProductId { get; set; }

        public long? ProductCategoryId { get; set; }

        public long? OriginPropertyId { get; set; }

        [Required]
        [MaxLength(256)]
        public string Name { get; set; } = string.Empty;

        [Required]
        [MaxLength(256)]
        public string Code { get; set; } = string.Empty;

        /// <summary>
        /// A thumbnail is required while the raw media reference is optional.
        /// </summary>
        [Required]
        public long ThumbMediaId { get; set; }

        public long? RawMediaId { get; set; }

        [MaxLength(128)]
        public string? SKU { get; set; }

        [Required]
        public decimal Price { get; set; }

        /// <summary>
        /// Per-item print status, tracked separately from the order status.
        /// </summary>
        [Required]
        public PrintStatusEnum PrintStatus { get; set; }

        [MaxLength(256)]
        public string? Format { get; set; }
    }
}
