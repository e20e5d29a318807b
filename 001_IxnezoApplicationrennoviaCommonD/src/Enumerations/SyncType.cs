/*
 * Kind of sync run recorded on ISyncSession; Incremental (0) is the default.
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations
{
    public enum SyncType : byte
    {
        Incremental = 0,
        Full = 1,
        Manual = 2,
        Scheduled = 3,
        Transient = 4,
    }
}
