/*
 * One item of a shop order as IOrderItemClient lists it; unlike the other sync DTOs it has no
 * SyncSource or Deleted flag.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems;

/// <summary>An order item as the shop syncs it.</summary>
public class OrderItemSyncDto : IDto
{
    public long? PmnfId { get; set; }
    public long WpId { get; set; }
    public string? ExtRef { get; set; }
    public string? Name { get; set; }
    public string? Code { get; set; }
    public string? Sku { get; set; }
    public decimal Price { get; set; }
    public int Quantity { get; set; }
    /// <summary>
    /// A string; OrderItemUpdateDto writes back only this field, through
    /// IOrderItemClient.UpdateAsync.
    /// </summary>
    public string? PrintStatus { get; set; }
    public string? Format { get; set; }
    public string? ProductCategoryExtRef { get; set; }
    public int SyncVersion { get; set; }
    public DateTime? LastSynced { get; set; }
}
