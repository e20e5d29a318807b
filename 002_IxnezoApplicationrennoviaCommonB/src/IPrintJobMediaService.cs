/*
 * Declares how medias attach to print jobs: add or modify a link, remove one by print job id and
 * media id with a plain result, and list a job's links with paging.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services
{
    public interface IPrintJobMediaService : IService, IDisposable
    {
        IValueResult<PrintJobMediaDto> Add(PrintJobMediaDto dto);
        IValueResult<PrintJobMediaDto> Modify(PrintJobMediaDto dto);
        IResult Remove(long printJobId, long mediaId);
        IValuesResult<PrintJobMediaDto> GetByPrintJob(long printJobId, Paging paging);
    }
}
