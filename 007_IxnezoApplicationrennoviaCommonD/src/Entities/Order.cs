using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using System;
using System.ComponentModel.DataAnnotations;

namespace Ixnezo.Application.rennovia.Common.Data.Entities
{
    /// <summary>
    /// A synced order carrying totals, key dates, and separate invoice and delivery addresses.
    /// </summary>
    public class Order : SyncedEntity, IOrder
    {
        [Required]
        [MaxLength(100)]
        public string OrderNumber { get; set; } = string.Empty;

        [Required]
        public OrderStatus Status { get; set; }

        /// <summary>
        /// PriceTotal, PriceVAT and VATValue are stored independently; nothing here keeps them
        /// consistent with each other.
        /// </summary>
        [Required]
        public decimal PriceTotal { get; set; }

        [Required]
        public decimal PriceVAT { get; set; }

        [Required]
        public decimal VATValue { get; set; }

        /// <summary>
        /// These dates are non-nullable, so every order must supply a value for print, delivery and
        /// payment dates even before those events happen.
        /// </summary>
        [Required]
        public DateTime DateInPrint { get; set; }

        [Required]
        public DateTime DateDelivery { get; set; }

        [Required]
        public DateTime DateOfPay { get; set; }

        /// <summary>
        /// InvoiceEmail, InvoicePayType and InvoiceIDTransaction are the only required invoice
        /// fields; the name and address parts are optional.
        /// </summary>
        [Required]
        [MaxLength(256)]
        public string InvoiceEmail { get; set; } = string.Empty;

        [MaxLength(128)]
        public string? InvoiceFName { get; set; }

        [MaxLength(128)]
        public string? InvoiceLName { get; set; }

        [MaxLength(256)]
        public string? InvoiceCompany { get; set; }

        [MaxLength(256)]
        public string? InvoiceStreetMain { get; set; }

        [MaxLength(256)]
        public string? InvoiceStreetSecond { get; set; }

        [MaxLength(128)]
        public string? InvoiceCity { get; set; }

        [MaxLength(32)]
        public string? InvoiceZIP { get; set; }

        [MaxLength(128)]
        public string? InvoiceRegion { get; set; }

        [MaxLength(128)]
        public string? InvoiceState { get; set; }

        [MaxLength(64)]
        public string? InvoicePhone { get; set; }

        [Required]
        [MaxLength(128)]
        public string InvoicePayType { get; set; } = string.Empty;

        [Required]
        [MaxLength(256)]
        public string InvoiceIDTransaction { get; set; } = string.Empty;

        /// <summary>
        /// All delivery fields are optional, so an order can be stored with no delivery address at
        /// all.
        /// </summary>
        [MaxLength(128)]
        public string? DeliveryFName { get; set; }

        [MaxLength(128)]
        public string? DeliveryLName { get; set; }

        [MaxLength(256)]
        public string? DeliveryCompany { get; set; }

        [MaxLength(256)]
        public string? DeliveryStreetMain { get; set; }

        [MaxLength(256)]
        public string? DeliveryStreetSecond { get; set; }

        [MaxLength(128)]
        public string? DeliveryCity { get; set; }

        [MaxLength(32)]
        public string? DeliveryZIP { get; set; }

        [MaxLength(128)]
        public string? DeliveryRegion { get; set; }

        [MaxLength(128)]
        public string? DeliveryState { get; set; }

        [MaxLength(64)]
        public string? DeliveryPhone { get; set; }

        [MaxLength(512)]
        public string? DeliveryNote { get; set; }

        public long? ParentPropertyId { get; set; }
    }
}
