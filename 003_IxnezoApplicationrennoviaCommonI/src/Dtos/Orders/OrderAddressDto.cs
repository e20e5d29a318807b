/*
 * The address type used for both OrderSyncDto.Invoice and OrderSyncDto.Delivery; every field is a
 * nullable string, so any part may be absent.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Orders;

/// <summary>The invoice or delivery address of an order.</summary>
public class OrderAddressDto : IDto
{
    public string? FName { get; set; }
    public string? LName { get; set; }
    public string? Company { get; set; }
    public string? StreetMain { get; set; }
    public string? StreetSecond { get; set; }
    public string? City { get; set; }
    public string? Zip { get; set; }
    public string? Region { get; set; }
    public string? State { get; set; }
    public string? Email { get; set; }
    public string? Phone { get; set; }
    /// <summary>
    /// Note is part of the address, so the invoice and the delivery can each carry one.
    /// </summary>
    public string? Note { get; set; }
}
