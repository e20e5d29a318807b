using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Kiosk;

/// <summary>The photos that finalize a kiosk aggregation.</summary>
public class KioskFinalizeDto : IDto
{
    public List<KioskPhotoCreateDto> Photos { get; set; } = new();
}
