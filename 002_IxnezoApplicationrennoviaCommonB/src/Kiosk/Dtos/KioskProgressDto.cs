/*
 * Reports kiosk progress as a phase, a fractional value and an optional message. This type puts no
 * range on Fraction.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk.Dtos
{
    public class KioskProgressDto : IDto
    {
        public KioskProgressPhase Phase { get; set; }
        public double Fraction { get; set; }
        public string? Message { get; set; }
    }
}
