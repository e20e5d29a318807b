/*
 * Repository for the media rows of print jobs. The rows have no Id, so reads and deletes use the
 * print job id, the media id, or both.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories
{
    public interface IPrintJobMediaRepository : IRepository
    {
        IPrintJobMedia New();
        IPrintJobMedia? Get(long printJobId, long mediaId);
        IQueryable<IPrintJobMedia> GetByPrintJob(long printJobId);
        IQueryable<IPrintJobMedia> GetByMedia(long mediaId);
        /// <summary>
        /// Scoped by a print job id as well as by the status.
        /// </summary>
        IQueryable<IPrintJobMedia> GetByStatus(long printJobId, PrintJobMediaStatus status);
        IQueryable<IPrintJobMedia> GetBySequence(long printJobId);
        /// <summary>
        /// Uses IPaging, not the Paging type of IEntityRepository.
        /// </summary>
        IQueryable<IPrintJobMedia> Query(IPaging paging);
        void Update(IPrintJobMedia entity);
        void Delete(long printJobId, long mediaId);
        void Delete(IPrintJobMedia entity);
        void DeleteByPrintJob(long printJobId);
        void DeleteByMedia(long mediaId);
    }
}
