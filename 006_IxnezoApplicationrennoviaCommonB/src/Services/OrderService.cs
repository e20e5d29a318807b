using Ixnezo.Application.rennovia.Common.Data.Itfc;
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Business.Services;

public class OrderService : BaseService, IOrderService
{
    private readonly IOrderRepository _orderRepository;
    private readonly IOrderItemRepository _orderItemRepository;

    public OrderService(ILogger<OrderService> logger, IOrderRepository orderRepository, IOrderItemRepository orderItemRepository, IMapper mapper, IOption option) : base(logger, mapper, option)
    {
        _orderRepository = orderRepository ?? throw new ArgumentNullException(nameof(orderRepository));
        _orderItemRepository = orderItemRepository ?? throw new ArgumentNullException(nameof(orderItemRepository));
    }

    /// <inheritdoc />
    public IValueResult<OrderDto> Create(OrderDto dtoOrder)
    {
        return Operation(() =>
        {
            // Validation
            if (dtoOrder.Id != 0)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Id must be 0 for new orders");
            }

            if (string.IsNullOrWhiteSpace(dtoOrder.OrderNumber))
            {
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "OrderNumber");
            }

            // Business logic: OrderNumber must be unique
            var existingOrder = _orderRepository.GetByOrderNumber(dtoOrder.OrderNumber!);
            if (existingOrder != null)
            {
                throw new CodeException(ErrorCodes.Data.DataAlreadyExists, $"Order with OrderNumber '{dtoOrder.OrderNumber}'");
            }

            // Map DTO to Entity
            var order = _orderRepository.New();
            Mapper.Map(dtoOrder, order);
            // Changed stays null until the first Modify, so a null Changed means the order was
            // never edited.
            order.Created = DateTime.UtcNow;
            order.Changed = null;

            // Insert into database
            _orderRepository.Update(order);

            // Map back to DTO
            var resultDto = Mapper.Map<OrderDto>(order);

            Logger.LogInformation("Created order with ID {OrderId} and OrderNumber {OrderNumber}", order.Id, order.OrderNumber);

            return ValueResult<OrderDto>.Success(resultDto);
        }, nameof(Create));
    }

    /// <inheritdoc />
    public IValueResult<OrderDto> Modify(OrderDto dtoOrder)
    {
        return Operation(() =>
        {
            // Validation
            if (dtoOrder.Id <= 0)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Id must be filled for order updates");
            }

            // Load existing order
            var existingOrder = _orderRepository.Get(dtoOrder.Id);
            if (existingOrder == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Order with ID {dtoOrder.Id}");
            }

            // Preserve read-only fields
            dtoOrder.OrderNumber = existingOrder.OrderNumber;
            dtoOrder.Created = existingOrder.Created;
            dtoOrder.ExtRef = existingOrder.ExtRef;
            dtoOrder.LastSynced = existingOrder.LastSynced;
            dtoOrder.SyncStateId = existingOrder.SyncStateId;
            dtoOrder.SyncVersion = existingOrder.SyncVersion;

            // Map DTO values to entity
            Mapper.Map(dtoOrder, existingOrder);
            existingOrder.Changed = DateTime.UtcNow;

            // Update entity
            _orderRepository.Update(existingOrder);

            // Map back to DTO
            var resultDto = Mapper.Map<OrderDto>(existingOrder);

            Logger.LogInformation("Modified order with ID {OrderId}", existingOrder.Id);

            return ValueResult<OrderDto>.Success(resultDto);
        }, nameof(Modify));
    }

    /// <inheritdoc />
    public IValuesResult<OrderDto> Delete(IEnumerable<long> orderIds)
    {
        return Operation(() =>
        {
            List<OrderDto> deletedOrders = new List<OrderDto>();

            // Ids that are unknown are skipped silently. The result holds only the orders that
            // were actually deleted, mapped before deletion.
            foreach (var orderId in orderIds)
            {
                var existingOrder = _orderRepository.Get(orderId);
                // A repeated id is deleted only once, because the second lookup returns null.
                if (existingOrder != null)
                {
                    var orderDto = Mapper.Map<OrderDto>(existingOrder);

                    _orderRepository.Delete(orderId);
                    deletedOrders.Add(orderDto);

                    Logger.LogInformation("Deleted order with ID {OrderId}", orderId);
                }
            }

            return ValuesResult<OrderDto>.Success(deletedOrders);
        }, nameof(Delete));
    }

    /// <inheritdoc />
    public IValuesResult<OrderDto> GetById(IEnumerable<long> orderIds, Paging paging)
    {
        return Operation(() =>
        {
            var orders = _orderRepository.GetMore(orderIds, paging);
            return ValuesResult<OrderDto>.Success(Mapper.Map<IEnumerable<OrderDto>>(orders));
        }, nameof(GetById));
    }

    /// <inheritdoc />
    public IValuesResult<OrderDto> GetByStatus(IEnumerable<OrderStatus> statuses, Paging paging)
    {
        return Operation(() =>
        {
            var allOrders = new List<IOrder>();

            // The result is concatenated per status in the requested order. The same status listed
            // twice returns its orders twice.
            foreach (var status in statuses)
            {
                var orders = _orderRepository.GetByStatus(status);
                allOrders.AddRange(orders);
            }

            // Apply paging
            var pagedOrders = paging.IsDisabled 
                ? allOrders 
                : allOrders.Skip(paging.Page * paging.PageSize).Take(paging.PageSize);

            return ValuesResult<OrderDto>.Success(Mapper.Map<IEnumerable<OrderDto>>(pagedOrders));
        }, nameof(GetByStatus));
    }

    /// <inheritdoc />
    public IValueResult<OrderDto> CreateOrderItem(OrderItemDto dtoOrderItem)
    {
        return Operation(() =>
        {
            // Validation
            if (dtoOrderItem.Id != 0)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Id must be 0 for new order items");
            }

            // A null OrderId and a non-positive OrderId are both reported as missing data.
            if (dtoOrderItem.OrderId == null || dtoOrderItem.OrderId <= 0)
            {
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "OrderId");
            }

            if (dtoOrderItem.ThumbMediaId <= 0)
            {
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "ThumbMediaId");
            }

            // Verify Order exists
            var order = _orderRepository.Get(dtoOrderItem.OrderId.Value);
            if (order == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Order with ID {dtoOrderItem.OrderId}");
            }

            // Map DTO to Entity
            var orderItem = _orderItemRepository.New();
            Mapper.Map(dtoOrderItem, orderItem);
            orderItem.Created = DateTime.UtcNow;
            orderItem.Changed = null;

            // Insert into database
            _orderItemRepository.Update(orderItem);

            Logger.LogInformation("Created order item with ID {OrderItemId} for Order {OrderId}", orderItem.Id, order.Id);

            // Return updated Order with all items
            var updatedOrder = _orderRepository.Get(order.Id);
            return ValueResult<OrderDto>.Success(Mapper.Map<OrderDto>(updatedOrder));
        }, nameof(CreateOrderItem));
    }

    /// <inheritdoc />
    public IValueResult<OrderDto> ModifyOrderItem(OrderItemDto dtoOrderItem)
    {
        return Operation(() =>
        {
            // Validation
            if (dtoOrderItem.Id <= 0)
            {
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Id must be filled for order item updates");
            }

            // Load existing order item
            var existingOrderItem = _orderItemRepository.Get(dtoOrderItem.Id);
            if (existingOrderItem == null)
            {
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Order item with ID {dtoOrderItem.Id}");
            }

            // Preserve read-only fields
            dtoOrderItem.Created = existingOrderItem.Created;
            dtoOrderItem.ExtRef = existingOrderItem.ExtRef;
            dtoOrderItem.LastSynced = existingOrderItem.LastSynced;
            dtoOrderItem.SyncStateId = existingOrderItem.SyncStateId;
            dtoOrderItem.SyncVersion = existingOrderItem.SyncVersion;

            // Map DTO values to entity
            Mapper.Map(dtoOrderItem, existingOrderItem);
            existingOrderItem.Changed = DateTime.UtcNow;

            // Update entity
            _orderItemRepository.Update(existingOrderItem);

            Logger.LogInformation("Modified order item with ID {OrderItemId}", existingOrderItem.Id);

            // Return updated Order with all items
            if (existingOrderItem.OrderId.HasValue)
            {
                var updatedOrder = _orderRepository.Get(existingOrderItem.OrderId.Value);
                return ValueResult<OrderDto>.Success(Mapper.Map<OrderDto>(updatedOrder));
            }

            throw new CodeException(ErrorCodes.Data.DataNotFound, "Order item has no associated OrderId");
        }, nameof(ModifyOrderItem));
    }

    /// <inheritdoc />
    public IValuesResult<OrderDto> DeleteOrderItem(IEnumerable<long> orderItemIds)
    {
        return Operation(() =>
        {
            // A set is used so that deleting several items of one order returns that order only
            // once.
            HashSet<long> affectedOrderIds = new HashSet<long>();
            List<OrderDto> updatedOrders = new List<OrderDto>();

            foreach (var orderItemId in orderItemIds)
            {
                var existingOrderItem = _orderItemRepository.Get(orderItemId);
                if (existingOrderItem != null)
                {
                    if (existingOrderItem.OrderId.HasValue)
                    {
                        affectedOrderIds.Add(existingOrderItem.OrderId.Value);
                    }

                    _orderItemRepository.Delete(orderItemId);
                    Logger.LogInformation("Deleted order item with ID {OrderItemId}", orderItemId);
                }
            }

            // Return updated Orders with remaining items
            foreach (var affectedOrderId in affectedOrderIds)
            {
                var updatedOrder = _orderRepository.Get(affectedOrderId);
                // An order can be gone by this time, and then it is left out of the result.
                if (updatedOrder != null)
                {
                    var orderDto = Mapper.Map<OrderDto>(updatedOrder);
                    updatedOrders.Add(orderDto);
                }
            }

            return ValuesResult<OrderDto>.Success(updatedOrders);
        }, nameof(DeleteOrderItem));
    }

    /// <inheritdoc />
    public IValuesResult<OrderItemDto> GetOrderItemByOrderId(long orderId, Paging paging)
    {
        return Operation(() =>
        {
            var orderItems = _orderItemRepository.GetByOrder(orderId);

            // Apply paging
            var pagedOrderItems = paging.IsDisabled 
                ? orderItems 
                : orderItems.Skip(paging.Page * paging.PageSize).Take(paging.PageSize);

            return ValuesResult<OrderItemDto>.Success(Mapper.Map<IEnumerable<OrderItemDto>>(pagedOrderItems));
        }, nameof(GetOrderItemByOrderId));
    }

    /// <inheritdoc />
    public IValueResult<OrderDto> UpsertOrder(OrderDto dtoOrder, IEnumerable<OrderItemDto> items)
    {
        return Operation(() =>
        {
            // Validation
            if (string.IsNullOrEmpty(dtoOrder.ExtRef))
            {
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "ExtRef");
            }

            // Find existing order by ExtRef
            var existingOrder = _orderRepository.GetByExtRef(dtoOrder.ExtRef, true);
            IOrder order;
            var isNew = existingOrder == null;

            if (existingOrder != null)
            {
                // UPDATE existing order
                var orderData = (Ixnezo.Application.rennovia.Common.Data.Entities.Order)existingOrder;
                // Mapping the external DTO overwrites every mapped field. Created and Changed are
                // saved first so that a sync never changes the local audit timestamps.
                var preservedCreated = orderData.Created;
                var preservedChanged = orderData.Changed;

                Mapper.Map(dtoOrder, orderData);

                orderData.Created = preservedCreated;
                orderData.Changed = preservedChanged;
                // When the external system sends no sync time, the local receive time is recorded
                // instead.
                orderData.LastSynced = dtoOrder.LastSynced ?? DateTime.UtcNow;
                orderData.SyncVersion = dtoOrder.SyncVersion;

                _orderRepository.Update(orderData);
                order = orderData;
            }
            else
            {
                // CREATE new order
                var newOrder = _orderRepository.New();
                Mapper.Map(dtoOrder, (Ixnezo.Application.rennovia.Common.Data.Entities.Order)newOrder);

                newOrder.Created = DateTime.UtcNow;
                newOrder.LastSynced = dtoOrder.LastSynced ?? DateTime.UtcNow;
                newOrder.SyncVersion = dtoOrder.SyncVersion;

                _orderRepository.Update(((Ixnezo.Application.rennovia.Common.Data.Entities.Order)newOrder));
                order = ((Ixnezo.Application.rennovia.Common.Data.Entities.Order)newOrder);
            }

            // MERGE nested items by ExtRef
            var existingItems = _orderItemRepository.GetByOrder(order.Id, true).ToList();
            // Only items with a non-empty ExtRef take part in the merge. If several stored items
            // share an ExtRef, the first one is the one updated.
            var existingItemsByExtRef = existingItems
                .Where(i => !string.IsNullOrEmpty(i.ExtRef))
                .GroupBy(i => i.ExtRef!)
                .ToDictionary(g => g.Key, g => g.First());

            var seenExtRefs = new HashSet<string>(StringComparer.Ordinal);

            // Payload items without an ExtRef are skipped entirely. They are neither created nor
            // counted in the logged items figure.
            foreach (var itemDto in items)
            {
                if (string.IsNullOrEmpty(itemDto.ExtRef))
                {
                    continue;
                }

                // A duplicate ExtRef in the payload is applied once per occurrence, so the last
                // one mapped wins. The set still counts it once.
                seenExtRefs.Add(itemDto.ExtRef);
                // The OrderId is set before mapping, so the item is tied to this order whatever
                // the external system sent.
                itemDto.OrderId = order.Id;

                if (existingItemsByExtRef.TryGetValue(itemDto.ExtRef, out var existingItem))
                {
                    // UPDATE existing item
                    var itemData = (Ixnezo.Application.rennovia.Common.Data.Entities.OrderItem)existingItem;
                    var preservedCreated = itemData.Created;
                    var preservedChanged = itemData.Changed;

                    Mapper.Map(itemDto, itemData);

                    itemData.Created = preservedCreated;
                    itemData.Changed = preservedChanged;
                    itemData.LastSynced = itemDto.LastSynced ?? DateTime.UtcNow;
                    itemData.SyncVersion = itemDto.SyncVersion;

                    _orderItemRepository.Update(itemData);
                }
                else
                {
                    // CREATE new item
                    var newItem = _orderItemRepository.New();
                    Mapper.Map(itemDto, (Ixnezo.Application.rennovia.Common.Data.Entities.OrderItem)newItem);
                    // The OrderId is set again after mapping, so the new item belongs to this
                    // order even if the mapping skips OrderId.
                    newItem.OrderId = order.Id;

                    newItem.Created = DateTime.UtcNow;
                    newItem.LastSynced = itemDto.LastSynced ?? DateTime.UtcNow;
                    newItem.SyncVersion = itemDto.SyncVersion;

                    _orderItemRepository.Update(((Ixnezo.Application.rennovia.Common.Data.Entities.OrderItem)newItem));
                }
            }

            // DELETE items in DB but not in payload
            var itemsToDelete = existingItems.Where(i => !string.IsNullOrEmpty(i.ExtRef) && !seenExtRefs.Contains(i.ExtRef));
            foreach (var itemToDelete in itemsToDelete)
            {
                _orderItemRepository.Delete(itemToDelete.Id);
            }

            Logger.LogInformation("Upserted order ExtRef={ExtRef} (Id={Id}, isNew={IsNew}); items={Items}", order.ExtRef, order.Id, isNew, seenExtRefs.Count);

            return ValueResult<OrderDto>.Success(Mapper.Map<OrderDto>(order));
        }, nameof(UpsertOrder));
    }
}
