/*
 * Checks the shop with one call whose PingDto carries the API version, site and effective
 * provider.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Health;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

/// <summary>Shop health check.</summary>
public interface IPingClient
{
    Task<IValueResult<PingDto>> PingAsync(CancellationToken ct = default);
}
