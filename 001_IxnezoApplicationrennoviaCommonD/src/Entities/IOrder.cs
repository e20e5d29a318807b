using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

public interface IOrder : IIdEntity, IBaseEntity, ITrackedEntity, ISyncedEntity
{
    long? ParentPropertyId { get; set; }
    string OrderNumber { get; set; }
    OrderStatus Status { get; set; }
    decimal PriceTotal { get; set; }
    decimal PriceVAT { get; set; }
    decimal VATValue { get; set; }
    /// <summary>
    /// These dates are non-nullable, so implementations need a value even before the order is
    /// printed, delivered or paid.
    /// </summary>
    DateTime DateInPrint { get; set; }
    DateTime DateDelivery { get; set; }
    DateTime DateOfPay { get; set; }
    string? InvoiceFName { get; set; }
    string? InvoiceLName { get; set; }
    string? InvoiceCompany { get; set; }
    string? InvoiceStreetMain { get; set; }
    string? InvoiceStreetSecond { get; set; }
    string? InvoiceCity { get; set; }
    string? InvoiceZIP { get; set; }
    string? InvoiceRegion { get; set; }
    string? InvoiceState { get; set; }
    /// <summary>
    /// InvoiceEmail, InvoicePayType and InvoiceIDTransaction are the only non-nullable invoice
    /// strings. Every delivery field may be null.
    /// </summary>
    string InvoiceEmail { get; set; }
    string? InvoicePhone { get; set; }
    string InvoicePayType { get; set; }
    string InvoiceIDTransaction { get; set; }
    string? DeliveryFName { get; set; }
    string? DeliveryLName { get; set; }
    string? DeliveryCompany { get; set; }
    string? DeliveryStreetMain { get; set; }
    string? DeliveryStreetSecond { get; set; }
    string? DeliveryCity { get; set; }
    string? DeliveryZIP { get; set; }
    string? DeliveryRegion { get; set; }
    string? DeliveryState { get; set; }
    string? DeliveryPhone { get; set; }
    string? DeliveryNote { get; set; }
}
