using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using System.Linq;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories
{
    /// <summary>
    /// Repositorio para la gestión de elementos de pedido (OrderItem) en la base de datos
    /// </summary>
    public class OrderItemRepository : SyncedEntityRepository<OrderItem>, IOrderItemRepository
    {
        /// <summary>
        /// Takes the shared database context; the repository creates no context of its own.
        /// </summary>
        public OrderItemRepository(RennoViaDbContext context) : base(context)
        {
        }

        #region Implementation of SyncedEntityRepository abstract methods

        /// <summary>
        /// Returns a new, unsaved instance; nothing is added to the context here.
        /// </summary>
        public override OrderItem New()
        {
            return new OrderItem();
        }

        #endregion

        #region Explicit Interface Implementations

        /// <summary>
        /// The explicit interface members pass through to the typed base-class members so callers
        /// holding only IOrderItem get the same behaviour.
        /// </summary>
        IOrderItem IEntityRepository<IOrderItem>.New()
        {
            return this.New();
        }

        IOrderItem IEntityRepository<IOrderItem>.Get(long id)
        {
            return this.Get(id);
        }

        IQueryable<IOrderItem> IEntityRepository<IOrderItem>.GetMore(System.Collections.Generic.IEnumerable<long> ids, Paging paging, bool includeTransient)
        {
            return this.GetMore(ids, paging, includeTransient);
        }

        IQueryable<IOrderItem> IEntityRepository<IOrderItem>.Query(Paging paging, bool includeTransient)
        {
            return this.Query(paging, includeTransient);
        }

        void IEntityRepository<IOrderItem>.Update(IOrderItem entity)
        {
            // The cast throws InvalidCastException when given an IOrderItem that is not an
            // OrderItem.
            this.Update((OrderItem)entity);
        }

        void IEntityRepository<IOrderItem>.Delete(IOrderItem entity)
        {
            // The cast throws InvalidCastException when given an IOrderItem that is not an
            // OrderItem.
            this.Delete((OrderItem)entity);
        }

        #endregion

        #region OrderItem-specific methods

        /// <summary>
        /// Obtiene un elemento de pedido por referencia externa
        /// </summary>
        public IOrderItem GetByExtRef(string extRef, bool includeTransient = false)
        {
            // A null, empty or whitespace reference returns null without touching the database.
            if (string.IsNullOrWhiteSpace(extRef)) return null;
            // When several live rows share the reference, FirstOrDefault returns one of them with
            // no ordering applied, so which one is not fixed.
            return ApplyTransientFilter(_dbSet.Where(i => i.ExtRef == extRef && !i.Deleted), includeTransient).FirstOrDefault();
        }

        /// <summary>
        /// Obtiene los elementos de un pedido específico
        /// </summary>
        public IQueryable<IOrderItem> GetByOrder(long orderId, bool includeTransient = false)
        {
            // The query is returned unexecuted; callers can add filters or paging before it runs.
            return ApplyTransientFilter(_dbSet.Where(i => i.OrderId == orderId && !i.Deleted), includeTransient);
        }

        /// <summary>
        /// Obtiene los elementos de un producto específico
        /// </summary>
        public IQueryable<IOrderItem> GetByProduct(long productId, bool includeTransient = false)
        {
            return ApplyTransientFilter(_dbSet.Where(i => i.ProductId == productId && !i.Deleted), includeTransient);
        }

        /// <summary>
        /// Obtiene los elementos de una categoría de producto específica
        /// </summary>
        public IQueryable<IOrderItem> GetByCategory(long categoryId, bool includeTransient = false)
        {
            return ApplyTransientFilter(_dbSet.Where(i => i.ProductCategoryId == categoryId && !i.Deleted), includeTransient);
        }

        /// <summary>
        /// Obtiene elementos por código de producto
        /// </summary>
        public IQueryable<IOrderItem> GetByCode(string code, bool includeTransient = false)
        {
            // A blank code yields an always-empty query instead of null, so callers can still
            // chain on the result.
            if (string.IsNullOrWhiteSpace(code)) return _dbSet.Where(i => false);
            // The match is plain equality, with no trimming or case folding applied here.
            return ApplyTransientFilter(_dbSet.Where(i => i.Code == code && !i.Deleted), includeTransient);
        }

        /// <summary>
        /// Obtiene elementos por SKU
        /// </summary>
        public IQueryable<IOrderItem> GetBySKU(string sku, bool includeTransient = false)
        {
            // A blank SKU yields an always-empty query instead of null, so callers can still chain
            // on the result.
            if (string.IsNullOrWhiteSpace(sku)) return _dbSet.Where(i => false);
            return ApplyTransientFilter(_dbSet.Where(i => i.SKU == sku && !i.Deleted), includeTransient);
        }

        /// <summary>
        /// Obtiene elementos por rango de precios
        /// </summary>
        public IQueryable<IOrderItem> GetByPriceRange(decimal minPrice, decimal maxPrice, bool includeTransient = false)
        {
            // Both bounds are inclusive; with min 10 and max 20, items priced 10 and 20 match.
            // When min is above max, nothing matches.
            return ApplyTransientFilter(_dbSet.Where(i => i.Price >= minPrice && i.Price <= maxPrice && !i.Deleted), includeTransient);
        }

        /// <summary>
        /// Obtiene elementos por propiedad de origen
        /// </summary>
        public IQueryable<IOrderItem> GetByOriginProperty(long originPropertyId, bool includeTransient = false)
        {
            return ApplyTransientFilter(_dbSet.Where(i => i.OriginPropertyId == originPropertyId && !i.Deleted), includeTransient);
        }

        /// <summary>
        /// Obtiene elementos por media miniatura
        /// </summary>
        public IQueryable<IOrderItem> GetByThumbMedia(long mediaId, bool includeTransient = false)
        {
            // Only thumbnail references are matched; an item that uses the same media only as its
            // raw media is not returned.
            return ApplyTransientFilter(_dbSet.Where(i => i.ThumbMediaId == mediaId && !i.Deleted), includeTransient);
        }

        /// <summary>
        /// Obtiene elementos por media original
        /// </summary>
        public IQueryable<IOrderItem> GetByRawMedia(long mediaId, bool includeTransient = false)
        {
            return ApplyTransientFilter(_dbSet.Where(i => i.RawMediaId == mediaId && !i.Deleted), includeTransient);
        }

        #endregion

        #region IOrderItemRepository-specific methods

        IQueryable<IOrderItem> IOrderItemRepository.GetDeleted()
        {
            // Deleted rows come only from these members; every finder above excludes them.
            return GetDeleted();
        }

        IQueryable<IOrderItem> IOrderItemRepository.GetTransient()
        {
            return GetTransient();
        }

        #endregion
    }
}
