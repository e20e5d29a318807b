using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

/// <summary>
/// Print job queries have no transient flag, unlike the catalog repositories.
/// </summary>
public interface IPrintJobRepository : IEntityRepository<IPrintJob>, IRepository
{
    // Query operations
    IQueryable<IPrintJob> GetByStatus(PrintJobStatus status);

    IQueryable<IPrintJob> GetByProfile(long profileId);

    IQueryable<IPrintJob> GetActive();

    IQueryable<IPrintJob> GetCompleted();

    IQueryable<IPrintJob> GetFailed();

    IQueryable<IPrintJob> GetByStartDate(DateTime startDate, DateTime endDate);

    /// <summary>
    /// Returns null when no print job exists.
    /// </summary>
    IPrintJob? GetLatest();
}
