/*
 * One media item of a print job, with its order, copy count and status. It has no Id, so
 * IPrintJobMediaRepository addresses it by print job id and media id.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities
{
    public interface IPrintJobMedia : IBaseEntity
    {
        long PrintJobId { get; set; }
        long MediaId { get; set; }
        int Sequence { get; set; }
        int Copies { get; set; }
        PrintJobMediaStatus Status { get; set; }
    }
}
