/*
 * Per-item print state; unlike PrintJobStatus, it has Skipped instead of Cancelled.
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations
{
    public enum PrintJobMediaStatus : byte
    {
        Pending = 0,
        Printing = 1,
        Completed = 2,
        Failed = 3,
        Skipped = 4,
    }
}
