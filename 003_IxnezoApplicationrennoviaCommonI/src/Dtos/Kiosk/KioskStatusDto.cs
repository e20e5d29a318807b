using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Kiosk;

/// <summary>The status of one kiosk aggregation, with the copies the customer confirmed.</summary>
public class KioskStatusDto : IDto
{
    public string AggKey { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public List<KioskPhotoCreateDto> Photos { get; set; } = new();
}
