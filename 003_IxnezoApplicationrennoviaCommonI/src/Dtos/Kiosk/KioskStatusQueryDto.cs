using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Kiosk;

/// <summary>The aggregation keys whose status is asked for.</summary>
public class KioskStatusQueryDto : IDto
{
    public List<string> AggKeys { get; set; } = new();
}
