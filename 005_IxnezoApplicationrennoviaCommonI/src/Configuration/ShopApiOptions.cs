using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;

namespace Ixnezo.Application.rennovia.Common.Integration.Configuration;

public class ShopApiOptions : IShopApiOptions
{
    public Uri BaseUrl { get; set; } = new("http://localhost/wp-json/pmnf-sync-api/v1/");

    public string ApiKey { get; set; } = string.Empty;

    public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Default chunk size is 1048576 bytes, i.e. 1 MiB.
    /// </summary>
    public int ChunkSize { get; set; } = 1048576;

    /// <summary>
    /// Requests allowed per minute; nothing in this client enforces it.
    /// </summary>
    public int RateLimitPerMinute { get; set; } = 120;

    public bool VerifyServerCertificate { get; set; } = true;

    public string UserAgent { get; set; } = "RennoVia/1.0.0";
}
