namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

/// <summary>
/// State of one queue row: Pending rows wait, InFlight rows are being written, the rest are final.
/// </summary>
public enum PrintStatusWriteQueueState : byte
{
    Pending = 0,
    InFlight = 1,
    Succeeded = 2,
    Failed = 3,
    Cancelled = 4,
}
