/*
 * Optional filters for IOrderClient.GetAsync: a status string and a Since time, and each may be
 * null.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Orders;

/// <summary>Filters of an order list.</summary>
public class OrderListQueryDto : IDto
{
    public string? Status { get; set; }
    public DateTime? Since { get; set; }
}
