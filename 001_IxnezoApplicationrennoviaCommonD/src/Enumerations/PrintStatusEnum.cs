/*
 * Target print state carried by queue rows; PendingPrint (0) is the default.
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations
{
    public enum PrintStatusEnum : byte
    {
        PendingPrint = 0,
        InPrint = 1,
        DonePrint = 2,
        SkipPrint = 3,
        Error = 4,
        NotQueued = 5,
    }
}
