using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

/// <summary>
/// Unlike IPrintJob it does not extend IIdEntity. PrintJobDto has an Id, while PrintJobMediaDto has
/// none.
/// </summary>
public interface IPrintJobMedia : IBaseEntity
{
    long PrintJobId { get; set; }
    long MediaId { get; set; }
    int Sequence { get; set; }
    int Copies { get; set; }
    PrintJobMediaStatus Status { get; set; }
}
