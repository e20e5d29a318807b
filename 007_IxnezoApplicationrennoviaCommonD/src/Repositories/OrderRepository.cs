using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using System;
using System.Linq;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories
{
    /// <summary>
    /// Repositorio para la gestión de pedidos (Order) en la base de datos
    /// </summary>
    public class OrderRepository : SyncedEntityRepository<Order>, IOrderRepository
    {
        /// <summary>
        /// Takes the shared database context; the repository creates no context of its own.
        /// </summary>
        public OrderRepository(RennoViaDbContext context) : base(context)
        {
        }

        #region Implementation of SyncedEntityRepository abstract methods

        public override Order New()
        {
            return new Order();
        }

        #endregion

        #region Explicit Interface Implementations

        IOrder IEntityRepository<IOrder>.New()
        {
            return this.New();
        }

        IOrder IEntityRepository<IOrder>.Get(long id)
        {
            return this.Get(id);
        }

        IQueryable<IOrder> IEntityRepository<IOrder>.GetMore(System.Collections.Generic.IEnumerable<long> ids, Paging paging, bool includeTransient)
        {
            return this.GetMore(ids, paging, includeTransient);
        }

        IQueryable<IOrder> IEntityRepository<IOrder>.Query(Paging paging, bool includeTransient)
        {
            return this.Query(paging, includeTransient);
        }

        void IEntityRepository<IOrder>.Update(IOrder entity)
        {
            // The cast throws InvalidCastException when given an IOrder that is not an Order.
            this.Update((Order)entity);
        }

        void IEntityRepository<IOrder>.Delete(IOrder entity)
        {
            // The cast throws InvalidCastException when given an IOrder that is not an Order.
            this.Delete((Order)entity);
        }

        #endregion

        #region Order-specific methods

        /// <summary>
        /// Obtiene un pedido por referencia externa
        /// </summary>
        public IOrder GetByExtRef(string extRef, bool includeTransient = false)
        {
            // A null, empty or whitespace reference returns null without touching the database.
            if (string.IsNullOrWhiteSpace(extRef)) return null;
            // When several live orders share the reference, FirstOrDefault picks one with no
            // ordering, so the result is not fixed.
            return ApplyTransientFilter(_dbSet.Where(o => o.ExtRef == extRef && !o.Deleted), includeTransient).FirstOrDefault();
        }

        /// <summary>
        /// Obtiene un pedido por número de pedido
        /// </summary>
        public IOrder GetByOrderNumber(string orderNumber, bool includeTransient = false)
        {
            // A blank order number returns null. Order numbers are not assumed unique here; the
            // first live match wins.
            if (string.IsNullOrWhiteSpace(orderNumber)) return null;
            return ApplyTransientFilter(_dbSet.Where(o => o.OrderNumber == orderNumber && !o.Deleted), includeTransient).FirstOrDefault();
        }

        /// <summary>
        /// Obtiene pedidos por estado
        /// </summary>
        public IQueryable<IOrder> GetByStatus(OrderStatus status, bool includeTransient = false)
        {
            return ApplyTransientFilter(_dbSet.Where(o => o.Status == status && !o.Deleted), includeTransient);
        }

        /// <summary>
        /// Obtiene pedidos por email de facturación
        /// </summary>
        public IQueryable<IOrder> GetByInvoiceEmail(string email, bool includeTransient = false)
        {
            // A blank e-mail yields an always-empty query instead of null. The comparison is plain
            // equality with no trimming or case folding applied here.
            if (string.IsNullOrWhiteSpace(email)) return _dbSet.Where(o => false);
            return ApplyTransientFilter(_dbSet.Where(o => o.InvoiceEmail == email && !o.Deleted), includeTransient);
        }

        /// <summary>
        /// Obtiene un pedido por ID de transacción
        /// </summary>
        public IOrder GetByTransactionId(string transactionId, bool includeTransient = false)
        {
            // A blank transaction id returns null before any query is built.
            if (string.IsNullOrWhiteSpace(transactionId)) return null;
            return ApplyTransientFilter(_dbSet.Where(o => o.InvoiceIDTransaction == transactionId && !o.Deleted), includeTransient).FirstOrDefault();
        }

        /// <summary>
        /// Obtiene pedidos por rango de fechas de creación
        /// </summary>
        public IQueryable<IOrder> GetByCreatedDate(DateTime startDate, DateTime endDate, bool includeTransient = false)
        {
            // Both ends are inclusive. An end date at midnight excludes later times on that day:
            // with end 2 at 00:00, an order created at 2 09:00 is left out.
            return ApplyTransientFilter(_dbSet.Where(o => o.Created >= startDate && o.Created <= endDate && !o.Deleted), includeTransient);
        }

        /// <summary>
        /// Obtiene pedidos por rango de fechas de pago
        /// </summary>
        public IQueryable<IOrder> GetByPaymentDate(DateTime startDate, DateTime endDate, bool includeTransient = false)
        {
            // Both ends are inclusive, compared to the exact time stored in the date of payment.
            return ApplyTransientFilter(_dbSet.Where(o => o.DateOfPay >= startDate && o.DateOfPay <= endDate && !o.Deleted), includeTransient);
        }

        /// <summary>
        /// Obtiene pedidos por rango de fechas de entrega
        /// </summary>
        public IQueryable<IOrder> GetByDeliveryDate(DateTime startDate, DateTime endDate, bool includeTransient = false)
        {
            // Both ends are inclusive, compared to the exact time stored in the delivery date.
            return ApplyTransientFilter(_dbSet.Where(o => o.DateDelivery >= startDate && o.DateDelivery <= endDate && !o.Deleted), includeTransient);
        }

        /// <summary>
        /// Obtiene pedidos por rango de precios
        /// </summary>
        public IQueryable<IOrder> GetByPriceRange(decimal minPrice, decimal maxPrice, bool includeTransient = false)
        {
            // Filters on PriceTotal; both bounds are inclusive, and a min above the max matches
            // nothing.
            return ApplyTransientFilter(_dbSet.Where(o => o.PriceTotal >= minPrice && o.PriceTotal <= maxPrice && !o.Deleted), includeTransient);
        }

        /// <summary>
        /// Obtiene pedidos pendientes de pago
        /// </summary>
        public IQueryable<IOrder> GetPendingPayment(bool includeTransient = false)
        {
            // "Pending payment" is exactly the WaitForPay status; no other status is included.
            return ApplyTransientFilter(_dbSet.Where(o => o.Status == OrderStatus.WaitForPay && !o.Deleted), includeTransient);
        }

        /// <summary>
        /// Obtiene pedidos en proceso de impresión
        /// </summary>
        public IQueryable<IOrder> GetInPrinting(bool includeTransient = false)
        {
            // "In printing" covers both PrepareForPrinting and InPrinting; the parentheses keep the
            // Deleted check applying to both.
            return ApplyTransientFilter(_dbSet.Where(o => (o.Status == OrderStatus.PrepareForPrinting || o.Status == OrderStatus.InPrinting) && !o.Deleted), includeTransient);
        }

        /// <summary>
        /// Obtiene pedidos completados
        /// </summary>
        public IQueryable<IOrder> GetCompleted(bool includeTransient = false)
        {
            // Only Completed counts as completed.
            return ApplyTransientFilter(_dbSet.Where(o => o.Status == OrderStatus.Completed && !o.Deleted), includeTransient);
        }

        /// <summary>
        /// Obtiene pedidos por propiedad padre
        /// </summary>
        public IQueryable<IOrder> GetByParentProperty(long parentPropertyId, bool includeTransient = false)
        {
            return ApplyTransientFilter(_dbSet.Where(o => o.ParentPropertyId == parentPropertyId && !o.Deleted), includeTransient);
        }

        #endregion

        #region IOrderRepository-specific methods

        IQueryable<IOrder> IOrderRepository.GetDeleted()
        {
            // Deleted orders are reachable only through this member; the finders above all exclude
            // them.
            return GetDeleted();
        }

        IQueryable<IOrder> IOrderRepository.GetTransient()
        {
            return GetTransient();
        }

        #endregion
    }
}
