using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Kiosk;

/// <summary>The shop's answer to a kiosk status change.</summary>
public class KioskAckDto : IDto
{
}
