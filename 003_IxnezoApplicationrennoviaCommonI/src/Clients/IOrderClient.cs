/*
 * Lists shop orders a page at a time, optionally filtered by an OrderListQueryDto; orders are
 * read-only through this client.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Orders;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

/// <summary>Shop orders.</summary>
public interface IOrderClient
{
    Task<IValuesResult<OrderSyncDto>> GetAsync(IPaging paging, OrderListQueryDto? query = null, CancellationToken ct = default);
}
