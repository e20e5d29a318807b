using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;

public class OrderDto : IDto
{
    public long Id { get; set; }
    public DateTime Created { get; set; }
    public DateTime? Changed { get; set; }
    public string? ExtRef { get; set; }
    public DateTime? LastSynced { get; set; }
    public long SyncStateId { get; set; }
    public int SyncVersion { get; set; }
    public long? ParentPropertyId { get; set; }
    public string OrderNumber { get; set; } = string.Empty;
    public OrderStatus Status { get; set; }
    /// <summary>
    /// PriceTotal, PriceVAT and VATValue use decimal for exact base-ten amounts.
    /// </summary>
    public decimal PriceTotal { get; set; }
    public decimal PriceVAT { get; set; }
    public decimal VATValue { get; set; }
    /// <summary>
    /// DateInPrint, DateDelivery and DateOfPay are non-nullable, so an order not yet printed,
    /// delivered or paid still holds a value. When unset they read as DateTime.MinValue.
    /// </summary>
    public DateTime DateInPrint { get; set; }
    public DateTime DateDelivery { get; set; }
    public DateTime DateOfPay { get; set; }
    public string? InvoiceFName { get; set; }
    public string? InvoiceLName { get; set; }
    public string? InvoiceCompany { get; set; }
    public string? InvoiceStreetMain { get; set; }
    public string? InvoiceStreetSecond { get; set; }
    public string? InvoiceCity { get; set; }
    public string? InvoiceZIP { get; set; }
    public string? InvoiceRegion { get; set; }
    public string? InvoiceState { get; set; }
    /// <summary>
    /// InvoiceEmail, InvoicePayType and InvoiceIDTransaction default to empty strings, so a new DTO
    /// never holds null there, although every other invoice field may.
    /// </summary>
    public string InvoiceEmail { get; set; } = string.Empty;
    public string? InvoicePhone { get; set; }
    public string InvoicePayType { get; set; } = string.Empty;
    public string InvoiceIDTransaction { get; set; } = string.Empty;
    public string? DeliveryFName { get; set; }
    public string? DeliveryLName { get; set; }
    public string? DeliveryCompany { get; set; }
    public string? DeliveryStreetMain { get; set; }
    public string? DeliveryStreetSecond { get; set; }
    public string? DeliveryCity { get; set; }
    public string? DeliveryZIP { get; set; }
    public string? DeliveryRegion { get; set; }
    public string? DeliveryState { get; set; }
    public string? DeliveryPhone { get; set; }
    public string? DeliveryNote { get; set; }
    public bool Transient { get; set; }
}
