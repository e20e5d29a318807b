/*
 * Lifecycle of a print-status queue row; the repository adds new rows as Pending.
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations
{
    public enum PrintStatusWriteQueueState : byte
    {
        Pending = 0,
        InFlight = 1,
        Succeeded = 2,
        Failed = 3,
        Cancelled = 4,
    }
}
