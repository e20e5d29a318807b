namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

/// <summary>
/// Per-item print status written back to the shop through the print status queue.
/// </summary>
public enum PrintStatusEnum : byte
{
    PendingPrint = 0,
    InPrint = 1,
    DonePrint = 2,
    SkipPrint = 3,
}
