using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

/// <summary>
/// Orders are looked up by shop reference, order number or payment transaction id, each giving at
/// most one.
/// </summary>
public interface IOrderRepository : IEntityRepository<IOrder>, IRepository
{
    // Query operations
    IOrder? GetByExtRef(string extRef, bool includeTransient = false);

    IOrder? GetByOrderNumber(string orderNumber, bool includeTransient = false);

    IQueryable<IOrder> GetByStatus(OrderStatus status, bool includeTransient = false);

    IQueryable<IOrder> GetByInvoiceEmail(string email, bool includeTransient = false);

    IOrder? GetByTransactionId(string transactionId, bool includeTransient = false);

    /// <summary>
    /// Date range queries; bounds are passed as given to the implementation.
    /// </summary>
    IQueryable<IOrder> GetByCreatedDate(DateTime startDate, DateTime endDate, bool includeTransient = false);

    IQueryable<IOrder> GetByPaymentDate(DateTime startDate, DateTime endDate, bool includeTransient = false);

    IQueryable<IOrder> GetByDeliveryDate(DateTime startDate, DateTime endDate, bool includeTransient = false);

    IQueryable<IOrder> GetByPriceRange(decimal minPrice, decimal maxPrice, bool includeTransient = false);

    /// <summary>
    /// Shortcut queries for the usual order states.
    /// </summary>
    IQueryable<IOrder> GetPendingPayment(bool includeTransient = false);

    IQueryable<IOrder> GetInPrinting(bool includeTransient = false);

    IQueryable<IOrder> GetCompleted(bool includeTransient = false);

    IQueryable<IOrder> GetByParentProperty(long parentPropertyId, bool includeTransient = false);

    IQueryable<IOrder> GetDeleted();

    IQueryable<IOrder> GetTransient();
}
