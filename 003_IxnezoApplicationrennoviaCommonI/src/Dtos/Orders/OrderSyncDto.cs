/*
 * One shop order as IOrderClient lists it, with ids, sync bookkeeping, prices, dates, payment
 * facts and two addresses.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Orders;

/// <summary>An order as the shop syncs it.</summary>
public class OrderSyncDto : IDto
{
    public long? PmnfId { get; set; }
    public long WpId { get; set; }
    public string? ExtRef { get; set; }
    public int SyncVersion { get; set; }
    public DateTime? LastSynced { get; set; }
    public string? OrderNumber { get; set; }
    public string? Status { get; set; }
    /// <summary>
    /// The three money fields are decimal, so amounts are kept without binary rounding.
    /// </summary>
    public decimal PriceTotal { get; set; }
    public decimal PriceVat { get; set; }
    public decimal VatValue { get; set; }
    public DateTime? DateInPrint { get; set; }
    public DateTime? DateDelivery { get; set; }
    public DateTime? DateOfPay { get; set; }
    /// <summary>
    /// Invoice and Delivery are both OrderAddressDto, and either may be null.
    /// </summary>
    public OrderAddressDto? Invoice { get; set; }
    public string? InvoicePayType { get; set; }
    public string? InvoiceIdTransaction { get; set; }
    public OrderAddressDto? Delivery { get; set; }
}
