using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Kiosk;

/// <summary>A kiosk aggregation as the shop holds it.</summary>
public class KioskAggregationDto : IDto
{
    public string Status { get; set; } = string.Empty;
}
