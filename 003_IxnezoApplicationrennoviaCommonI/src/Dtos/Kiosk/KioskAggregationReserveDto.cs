/*
 * The body of IKioskClient.ReserveAggregationAsync; it shares names with IKioskShipment's
 * AggregationKey and PhotoCount.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Kiosk;

/// <summary>Reserves a kiosk aggregation key.</summary>
public class KioskAggregationReserveDto : IDto
{
    public string AggKey { get; set; } = string.Empty;
    public int PhotoCount { get; set; }
}
