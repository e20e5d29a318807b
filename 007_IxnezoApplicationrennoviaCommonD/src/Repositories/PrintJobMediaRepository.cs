using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories
{
    /// <summary>
    /// Repository for the link between print jobs and media, keyed by the pair (PrintJobId,
    /// MediaId) rather than a single Id.
    /// </summary>
    public class PrintJobMediaRepository : IPrintJobMediaRepository
    {
        protected readonly RennoViaDbContext _context;
        protected readonly DbSet<PrintJobMedia> _dbSet;

        public PrintJobMediaRepository(RennoViaDbContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _dbSet = _context.Set<PrintJobMedia>();
        }

        public IPrintJobMedia New()
        {
            return new PrintJobMedia();
        }

        public IPrintJobMedia? Get(long printJobId, long mediaId)
        {
            // Find takes the key values in the order the composite key is configured; swapping the
            // arguments looks up a different row.
            return _dbSet.Find(printJobId, mediaId);
        }

        public IQueryable<IPrintJobMedia> GetByPrintJob(long printJobId)
        {
            return _dbSet.Where(m => m.PrintJobId == printJobId);
        }

        public IQueryable<IPrintJobMedia> GetByMedia(long mediaId)
        {
            return _dbSet.Where(m => m.MediaId == mediaId);
        }

        public IQueryable<IPrintJobMedia> GetByStatus(long printJobId, PrintJobMediaStatus status)
        {
            return _dbSet.Where(m => m.PrintJobId == printJobId && m.Status == status);
        }

        public IQueryable<IPrintJobMedia> GetBySequence(long printJobId)
        {
            return _dbSet
                .Where(m => m.PrintJobId == printJobId)
                .OrderBy(m => m.Sequence);
        }

        /// <summary>
        /// Paging is zero-based: page 2 with page size 20 skips 40 rows and takes the next 20.
        /// </summary>
        public IQueryable<IPrintJobMedia> Query(IPaging paging)
        {
            if (paging == null)
                throw new ArgumentNullException(nameof(paging));

            var query = _dbSet.AsQueryable();

            // A disabled paging object or a page size of zero or less returns every row unpaged.
            if (!paging.IsDisabled && paging.PageSize > 0)
            {
                // No OrderBy is applied before Skip/Take, so the rows that fall on each page are
                // not guaranteed to be stable.
                query = query
                    .Skip(paging.Page * paging.PageSize)
                    .Take(paging.PageSize);
            }

            return query;
        }

        public void Update(IPrintJobMedia entity)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            // Only the concrete PrintJobMedia type is saved; any other IPrintJobMedia
            // implementation is silently ignored.
            if (entity is PrintJobMedia printJobMedia)
            {
                // Marking the entry Modified attaches a detached instance and writes all of its
                // columns, not just changed ones.
                _context.Entry(printJobMedia).State = EntityState.Modified;
                _context.SaveChanges();
            }
        }

        public void Delete(long printJobId, long mediaId)
        {
            // Deleting a pair that does not exist is a no-op rather than an error.
            var entity = Get(printJobId, mediaId);
            if (entity != null)
            {
                Delete(entity);
            }
        }

        public void Delete(IPrintJobMedia entity)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            if (entity is PrintJobMedia printJobMedia)
            {
                _dbSet.Remove(printJobMedia);
                _context.SaveChanges();
            }
        }

        public void DeleteByPrintJob(long printJobId)
        {
            // Rows are loaded first because Remove needs tracked entities; all removals are then
            // committed in a single SaveChanges.
            var entities = GetByPrintJob(printJobId).OfType<PrintJobMedia>().ToList();
            foreach (var entity in entities)
            {
                _dbSet.Remove(entity);
            }
            _context.SaveChanges();
        }

        public void DeleteByMedia(long mediaId)
        {
            var entities = GetByMedia(mediaId).OfType<PrintJobMedia>().ToList();
            foreach (var entity in entities)
            {
                _dbSet.Remove(entity);
            }
            _context.SaveChanges();
        }
    }
}
