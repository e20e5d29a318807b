using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

/// <summary>
/// Base contract for entities with a long primary key; transient entities from New are excluded
/// from queries unless includeTransient is true.
/// </summary>
public interface IEntityRepository<TEntity> : IRepository where TEntity : IBaseEntity
{
    // Instanciate a new transient entity to be used with the Update method
    TEntity New();

    // Retrieve a persistent entity by its primary key
    TEntity Get(long id);

    // Retrieve multiple persistent entities by their primary keys
    IQueryable<TEntity> GetMore(IEnumerable<long> ids, Paging paging, bool includeTransient = false);

    // Query entities with filtering/paging
    IQueryable<TEntity> Query(Paging paging, bool includeTransient = false);

    // Insert or update an entity
    void Update(TEntity entity);

    // Delete a persistent entity by its instance
    void Delete(TEntity entity);

    // Delete a persistent entity by its primary key
    void Delete(long id);

    // Delete multiple persistent entities by their primary keys
    void DeleteMore(IEnumerable<long> ids);
}
