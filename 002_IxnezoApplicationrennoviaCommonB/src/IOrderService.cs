/*
 * Declares order persistence: create, modify, delete and paged lookups for orders, and one upsert
 * that writes an order together with its items. It also covers create, modify, delete and listing
 * for the items of one order. Item writes return the parent OrderDto rather than the item. Only
 * the item listing returns OrderItemDto values.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services
{
    /// <summary>
    /// Like the media services, it extends IService and IDisposable, so whoever holds an instance
    /// must dispose it. Lookups by id, by status and by order id all take a Paging argument. Delete
    /// calls take lists of ids and return OrderDto lists.
    /// </summary>
    public interface IOrderService : IService, IDisposable
    {
        /// <summary>Creates an <see cref="Order"/> and returns the stored <see cref="OrderDto"/>.</summary>
        IValueResult<OrderDto> Create(OrderDto dtoOrder);

        /// <summary>Updates an existing <see cref="Order"/> and returns the stored <see cref="OrderDto"/>.</summary>
        IValueResult<OrderDto> Modify(OrderDto dtoOrder);

        /// <summary>Removes the <see cref="Order"/> rows with the given Ids (and cascades to their items).</summary>
        IValuesResult<OrderDto> Delete(IEnumerable<long> orderIds);

        /// <summary>Loads <see cref="Order"/> rows by Id.</summary>
        IValuesResult<OrderDto> GetById(IEnumerable<long> orderIds, Paging paging);

        /// <summary>Loads <see cref="Order"/> rows by <see cref="OrderStatus"/> (defaults to non-completed statuses).</summary>
        IValuesResult<OrderDto> GetByStatus(IEnumerable<OrderStatus> statuses, Paging paging);

        /// <summary>Upserts an <see cref="Order"/> and its <see cref="OrderItem"/> set in one aggregate pass — diff/patch semantics mirror <c>ArticleAttributeTypeOptionService</c>.</summary>
        IValueResult<OrderDto> UpsertOrder(OrderDto dtoOrder, IEnumerable<OrderItemDto> items);

        /// <summary>Adds a child <see cref="OrderItem"/> to an existing <see cref="Order"/>.</summary>
        IValueResult<OrderDto> CreateOrderItem(OrderItemDto dtoOrderItem);

        /// <summary>Updates an existing <see cref="OrderItem"/>.</summary>
        IValueResult<OrderDto> ModifyOrderItem(OrderItemDto dtoOrderItem);

        /// <summary>Deletes the <see cref="OrderItem"/> rows with the given Ids.</summary>
        IValuesResult<OrderDto> DeleteOrderItem(IEnumerable<long> orderItemIds);

        /// <summary>Loads all <see cref="OrderItem"/> rows of the given <see cref="Order"/>.</summary>
        IValuesResult<OrderItemDto> GetOrderItemByOrderId(long orderId, Paging paging);
    }
}
