/*
 * Kiosk shipment states stored as bytes. Failed and Cancelled sit at 10 and 11, which leaves 4 to
 * 9 unassigned.
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations
{
    public enum KioskShipmentStatus : byte
    {
        Uploading = 0,
        AwaitingConfirmation = 1,
        Confirmed = 2,
        Staged = 3,
        Failed = 10,
        Cancelled = 11,
    }
}
