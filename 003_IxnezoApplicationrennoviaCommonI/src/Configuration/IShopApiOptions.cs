namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;

/// <summary>
/// Client-visible transport configuration.
/// </summary>
public interface IShopApiOptions
{
    /// <summary>
    /// Root address for shop API requests.
    /// </summary>
    Uri BaseUrl { get; }

    string? ApiKey { get; }

    /// <summary>
    /// Time allowed for each request.
    /// </summary>
    TimeSpan Timeout { get; }

    /// <summary>Upper bound for result-set chunking.</summary>
    int ChunkSize { get; }

    /// <summary>Client-side rate cap.</summary>
    int RateLimitPerMinute { get; }

    /// <summary>
    /// Whether the server's TLS certificate is checked.
    /// </summary>
    bool VerifyServerCertificate { get; }

    string? UserAgent { get; }
}
