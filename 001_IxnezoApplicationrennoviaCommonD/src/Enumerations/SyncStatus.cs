/*
 * Outcome of a sync run or step; new rows default to Running (0).
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations
{
    public enum SyncStatus : byte
    {
        Running = 0,
        Completed = 1,
        Failed = 2,
        Cancelled = 3,
        PartialSuccess = 4,
    }
}
