/*
 * Repository for print jobs that adds status, profile and start-date queries to the generic CRUD.
 * None of its own methods takes an includeTransient flag.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories
{
    public interface IPrintJobRepository : IEntityRepository<IPrintJob>, IRepository
    {
        /// <summary>
        /// Takes a PrintJobStatus value, such as Failed (3).
        /// </summary>
        IQueryable<IPrintJob> GetByStatus(PrintJobStatus status);
        IQueryable<IPrintJob> GetByProfile(long profileId);
        IQueryable<IPrintJob> GetActive();
        IQueryable<IPrintJob> GetCompleted();
        IQueryable<IPrintJob> GetFailed();
        IQueryable<IPrintJob> GetByStartDate(DateTime startDate, DateTime endDate);
        /// <summary>
        /// Nullable result; callers must handle null.
        /// </summary>
        IPrintJob? GetLatest();
    }
}
