namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

public enum SyncStatus : byte
{
    /// <summary>
    /// Running is 0, so a new session counts as running until its status is set.
    /// </summary>
    Running = 0,
    Completed = 1,
    Failed = 2,
    Cancelled = 3,
    PartialSuccess = 4
}
