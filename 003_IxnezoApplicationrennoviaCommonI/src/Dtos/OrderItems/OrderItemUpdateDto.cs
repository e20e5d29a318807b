using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems;

/// <summary>The change written to an order item.</summary>
public class OrderItemUpdateDto : IDto
{
    public string PrintStatus { get; set; } = string.Empty;
}
