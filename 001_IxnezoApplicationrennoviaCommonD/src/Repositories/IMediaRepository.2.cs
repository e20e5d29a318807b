using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Filter;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

public interface IMediaRepository : IEntityRepository<IMedia>, IRepository
{
    // Query operations
    IQueryable<IMedia> GetByFileName(string fileName, bool includeRelated = false, bool includeTransient = false);

    /// <summary>
    /// Returns a query rather than a single item, so several media can share one ExtRef.
    /// </summary>
    IQueryable<IMedia> GetByExtRef(string extRef, bool includeRelated = false, bool includeTransient = false);

    /// <summary>
    /// Media produced from the given source media.
    /// </summary>
    IQueryable<IMedia> GetDerived(long sourceMediaId, Paging paging, bool includeTransient = false);

    IQueryable<IMedia> GetRawMedia(Paging paging, bool includeTransient = false);

    IQueryable<IMedia> GetByFilter(MediaFilterDto filter, Paging paging, bool includeTransient = false);

    IQueryable<IMedia> GetDeleted();

    IQueryable<IMedia> GetTransient();
}
