using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;

public class PrintJobMediaDto : IDto
{
    public long PrintJobId { get; set; }
    public long MediaId { get; set; }
    public int Sequence { get; set; }
    /// <summary>
    /// Defaults to 1, unlike the other int fields, so a new row never starts at zero copies.
    /// </summary>
    public int Copies { get; set; } = 1;
    public PrintJobMediaStatus Status { get; set; }
}
