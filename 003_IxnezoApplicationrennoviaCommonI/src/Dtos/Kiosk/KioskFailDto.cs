/*
 * Its fields are named like the reason and expectedStatus parameters of
 * IKioskClient.MarkFailedAsync, and both start as empty strings.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Kiosk;

/// <summary>Marks a kiosk aggregation failed.</summary>
public class KioskFailDto : IDto
{
    public string Reason { get; set; } = string.Empty;
    public string ExpectedStatus { get; set; } = string.Empty;
}
