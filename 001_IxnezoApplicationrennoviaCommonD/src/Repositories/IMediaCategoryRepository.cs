/*
 * Repository for a media category tree. It offers lookups by code or external reference, one-level
 * children, roots and descendant lists, plus listings of deleted and transient rows.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories
{
    public interface IMediaCategoryRepository : IEntityRepository<IMediaCategory>, IRepository
    {
        IMediaCategory? GetByCode(string code, bool includeTransient = false);
        IMediaCategory? GetByExtRef(string extRef, bool includeTransient = false);
        IQueryable<IMediaCategory> GetChildren(long parentCategoryId, bool includeTransient = false);
        IQueryable<IMediaCategory> GetRoots(bool includeTransient = false);
        /// <summary>
        /// Returns IEnumerable, so filtering after this call runs in memory.
        /// </summary>
        IEnumerable<IMediaCategory> GetDescendants(long categoryId, bool includeTransient = false);
        IQueryable<IMediaCategory> GetDeleted();
        IQueryable<IMediaCategory> GetTransient();
    }
}
