/*
 * Repository for mandatory links between categories and products. It does not use
 * IEntityRepository and addresses a link by the pair of category id and product id instead of a
 * single Id.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories
{
    public interface IMandatoryProductRepository : IRepository
    {
        IMandatoryProduct New();
        IMandatoryProduct? Get(long categoryId, long productId, bool includeTransient = false);
        IQueryable<IMandatoryProduct> GetByCategory(long categoryId, bool includeTransient = false);
        IQueryable<IMandatoryProduct> GetByProduct(long productId, bool includeTransient = false);
        IQueryable<IMandatoryProduct> GetByType(MandatoryProductType type, bool includeTransient = false);
        /// <summary>
        /// Takes IPaging, where IEntityRepository takes the Paging type.
        /// </summary>
        IQueryable<IMandatoryProduct> Query(IPaging paging, bool includeTransient = false);
        void Update(IMandatoryProduct entity);
        void Delete(long categoryId, long productId);
        void Delete(IMandatoryProduct entity);
        /// <summary>
        /// DeleteByCategory and DeleteByProduct remove every link on one side of the pair.
        /// </summary>
        void DeleteByCategory(long categoryId);
        void DeleteByProduct(long productId);
    }
}
