/*
 * Contract for print job persistence. Create and Modify each take and return a single job. Delete
 * and the lookups take an id set, a status or nothing and return a list. Every lookup is paged;
 * Delete is not.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services;

/// <summary>
/// Creates, modifies, deletes and queries print jobs.
/// </summary>
public interface IPrintJobService : IService, IDisposable
{
    IValueResult<PrintJobDto> Create(PrintJobDto dto);
    IValueResult<PrintJobDto> Modify(PrintJobDto dto);
    /// <summary>
    /// Delete returns the affected jobs as a values result, not a plain result.
    /// </summary>
    IValuesResult<PrintJobDto> Delete(IEnumerable<long> ids);
    IValuesResult<PrintJobDto> GetById(IEnumerable<long> ids, Paging paging);
    IValuesResult<PrintJobDto> GetByStatus(PrintJobStatus status, Paging paging);
    IValuesResult<PrintJobDto> GetActive(Paging paging);
}
