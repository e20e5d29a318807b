/*
 * Generic CRUD contract shared by the id-keyed repositories. It offers single reads by Id, list
 * reads as deferred IQueryable results that callers can filter further before execution, and
 * updates and deletes by entity or by id.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories
{
    public interface IEntityRepository<TEntity> : IRepository where TEntity : IBaseEntity
    {
        TEntity New();
        TEntity Get(long id);
        IQueryable<TEntity> GetMore(IEnumerable<long> ids, Paging paging, bool includeTransient = false);
        IQueryable<TEntity> Query(Paging paging, bool includeTransient = false);
        void Update(TEntity entity);
        void Delete(TEntity entity);
        void Delete(long id);
        void DeleteMore(IEnumerable<long> ids);
    }
}
