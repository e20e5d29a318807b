/*
 * Repository for media items. It offers lookups by file name or external reference, listings of
 * derived and raw media, and filter-based search, all as deferred queries.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Filter;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories
{       
    public interface IMediaRepository : IEntityRepository<IMedia>, IRepository
    {
        /// <summary>
        /// Returns a query rather than one item, so several media may share a file name or external
        /// reference.
        /// </summary>
        IQueryable<IMedia> GetByFileName(string fileName, bool includeRelated = false, bool includeTransient = false);
        IQueryable<IMedia> GetByExtRef(string extRef, bool includeRelated = false, bool includeTransient = false);
        IQueryable<IMedia> GetDerived(long sourceMediaId, Dtos.General.Paging paging, bool includeTransient = false);
        IQueryable<IMedia> GetRawMedia(Dtos.General.Paging paging, bool includeTransient = false);
        IQueryable<IMedia> GetByFilter(MediaFilterDto filter, Dtos.General.Paging paging, bool includeTransient = false);
        IQueryable<IMedia> GetDeleted();
        IQueryable<IMedia> GetTransient();
    }
}
