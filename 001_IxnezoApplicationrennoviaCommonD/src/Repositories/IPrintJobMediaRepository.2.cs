using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

/// <summary>
/// Link between a print job and its media, keyed by both ids; it has no transient filter.
/// </summary>
public interface IPrintJobMediaRepository : IRepository
{
    // Instanciate a new PrintJobMedia
    IPrintJobMedia New();

    // Get PrintJobMedia by composite superkey
    IPrintJobMedia? Get(long printJobId, long mediaId);

    // Get all PrintJobMedia for a PrintJob
    IQueryable<IPrintJobMedia> GetByPrintJob(long printJobId);

    // Get all PrintJobMedia for a Media
    IQueryable<IPrintJobMedia> GetByMedia(long mediaId);

    // Get PrintJobMedia filtered by status
    IQueryable<IPrintJobMedia> GetByStatus(long printJobId, PrintJobMediaStatus status);

    // Get PrintJobMedia ordered by Sequence
    IQueryable<IPrintJobMedia> GetBySequence(long printJobId);

    // Query PrintJobMedia with filtering/paging
    IQueryable<IPrintJobMedia> Query(IPaging paging);

    // Create or update a PrintJobMedia
    void Update(IPrintJobMedia entity);

    // Delete PrintJobMedia by composite superkey
    void Delete(long printJobId, long mediaId);

    // Delete a PrintJobMedia by its instance
    void Delete(IPrintJobMedia entity);

    // Delete all PrintJobMedia for a PrintJob
    void DeleteByPrintJob(long printJobId);

    // Delete all PrintJobMedia for a Media
    void DeleteByMedia(long mediaId);
}
