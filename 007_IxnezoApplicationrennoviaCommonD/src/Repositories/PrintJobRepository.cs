using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories
{
    /// <summary>
    /// Repository for print jobs with status, profile and date filters on top of the generic CRUD
    /// in EntityRepository.
    /// </summary>
    public class PrintJobRepository : EntityRepository<PrintJob>, IPrintJobRepository
    {
        public PrintJobRepository(RennoViaDbContext context) : base(context)
        {
        }

        public override PrintJob New()
        {
            return new PrintJob();
        }

        // Implementação do IEntityRepository<IPrintJob>
        IPrintJob IEntityRepository<IPrintJob>.New() => New();
        IPrintJob IEntityRepository<IPrintJob>.Get(long id) => Get(id);
        IQueryable<IPrintJob> IEntityRepository<IPrintJob>.GetMore(IEnumerable<long> ids, Paging paging, bool includeTransient) =>
            GetMore(ids, paging, includeTransient);
        IQueryable<IPrintJob> IEntityRepository<IPrintJob>.Query(Paging paging, bool includeTransient) =>
            Query(paging, includeTransient);

        /// <summary>
        /// The cast assumes every IPrintJob passed in is a PrintJob; any other implementation
        /// throws InvalidCastException.
        /// </summary>
        void IEntityRepository<IPrintJob>.Update(IPrintJob entity) => Update((PrintJob)entity);
        void IEntityRepository<IPrintJob>.Delete(IPrintJob entity) => Delete((PrintJob)entity);

        public IQueryable<IPrintJob> GetByStatus(PrintJobStatus status)
        {
            return _dbSet.Where(j => j.Status == status);
        }

        public IQueryable<IPrintJob> GetByProfile(long profileId)
        {
            return _dbSet.Where(j => j.PrintingProfileId == profileId);
        }

        public IQueryable<IPrintJob> GetActive()
        {
            // "Active" means Pending or Printing; Completed and Failed jobs are excluded.
            return _dbSet.Where(j => j.Status == PrintJobStatus.Pending || j.Status == PrintJobStatus.Printing);
        }

        public IQueryable<IPrintJob> GetCompleted()
        {
            return _dbSet.Where(j => j.Status == PrintJobStatus.Completed);
        }

        public IQueryable<IPrintJob> GetFailed()
        {
            return _dbSet.Where(j => j.Status == PrintJobStatus.Failed);
        }

        public IQueryable<IPrintJob> GetByStartDate(DateTime startDate, DateTime endDate)
        {
            // Both bounds are inclusive and jobs never started are skipped; with an end of
            // midnight, jobs later that day fall outside the range.
            return _dbSet.Where(j => j.StartedAt != null && j.StartedAt >= startDate && j.StartedAt <= endDate);
        }

        public IPrintJob? GetLatest()
        {
            // Latest is by creation time, not start time; returns null when there are no jobs.
            return _dbSet.OrderByDescending(j => j.Created).FirstOrDefault();
        }
    }
}
