/*
 * Byte-backed phases of a kiosk shipment, numbered 0 through 5, with Done declared last.
 */
namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk.Dtos;

/// <summary>Phase of a kiosk shipment reported through progress callbacks.</summary>
public enum KioskProgressPhase : byte
{
    Reserve = 0,
    Move = 1,
    Thumbnail = 2,
    Upload = 3,
    Finalize = 4,
    Done = 5
}
