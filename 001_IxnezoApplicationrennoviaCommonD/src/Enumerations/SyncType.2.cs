namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

public enum SyncType : byte
{
    Incremental = 0,
    Full = 1,
    Manual = 2,
    Scheduled = 3,
    /// <summary>
    /// Transient is a separate sync type from Incremental, Full, Manual and Scheduled.
    /// </summary>
    Transient = 4
}
