using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

/// <summary>The items of a shop order.</summary>
public interface IOrderItemClient
{
    /// <summary>A null status lists every item of the order.</summary>
    Task<IValuesResult<OrderItemSyncDto>> GetAsync(long orderWpId, string? status = null, CancellationToken ct = default);

    /// <summary>A non-null ifMatch is sent as the If-Match header.</summary>
    Task<IValueResult<OrderItemSyncDto>> UpdateAsync(long orderWpId, long itemWpId, OrderItemUpdateDto update,
        string? ifMatch = null, CancellationToken ct = default);
}
