/*
 * Repository for orders. It offers single lookups by external reference, order number or
 * transaction id, and queries by status, invoice email, date ranges, price range and parent
 * property.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories
{
    public interface IOrderRepository : IEntityRepository<IOrder>, IRepository
    {
        IOrder? GetByExtRef(string extRef, bool includeTransient = false);
        /// <summary>
        /// Nullable single result, so callers must handle the case where no order has the given
        /// number.
        /// </summary>
        IOrder? GetByOrderNumber(string orderNumber, bool includeTransient = false);
        /// <summary>
        /// Accepts any OrderStatus value, for example OrderStatus.InPrinting, which is stored as 5.
        /// </summary>
        IQueryable<IOrder> GetByStatus(OrderStatus status, bool includeTransient = false);
        IQueryable<IOrder> GetByInvoiceEmail(string email, bool includeTransient = false);
        IOrder? GetByTransactionId(string transactionId, bool includeTransient = false);
        /// <summary>
        /// The three date-range queries each take a start date and an end date and differ only in
        /// which order date they filter.
        /// </summary>
        IQueryable<IOrder> GetByCreatedDate(DateTime startDate, DateTime endDate, bool includeTransient = false);
        IQueryable<IOrder> GetByPaymentDate(DateTime startDate, DateTime endDate, bool includeTransient = false);
        IQueryable<IOrder> GetByDeliveryDate(DateTime startDate, DateTime endDate, bool includeTransient = false);
        IQueryable<IOrder> GetByPriceRange(decimal minPrice, decimal maxPrice, bool includeTransient = false);
        IQueryable<IOrder> GetPendingPayment(bool includeTransient = false);
        IQueryable<IOrder> GetInPrinting(bool includeTransient = false);
        IQueryable<IOrder> GetCompleted(bool includeTransient = false);
        IQueryable<IOrder> GetByParentProperty(long parentPropertyId, bool includeTransient = false);
        IQueryable<IOrder> GetDeleted();
        IQueryable<IOrder> GetTransient();
    }
}
