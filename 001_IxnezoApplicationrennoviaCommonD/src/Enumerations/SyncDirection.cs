/*
 * Sync direction relative to production. None (0) is the default, and Bidirectional is 3.
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations
{
    public enum SyncDirection : byte
    {
        None = 0,
        ToProd = 1,
        FromProd = 2,
        Bidirectional = 3,
    }
}
