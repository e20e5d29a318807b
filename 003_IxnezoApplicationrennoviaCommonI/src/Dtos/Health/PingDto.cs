using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Health;

/// <summary>The shop's answer to a health ping.</summary>
public class PingDto : IDto
{
    public string? ApiVersion { get; set; }
    public string? Site { get; set; }
    public string? EffectiveProvider { get; set; }
}
