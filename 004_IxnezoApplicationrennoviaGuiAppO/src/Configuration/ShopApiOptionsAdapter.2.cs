using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using System;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

public class ShopApiOptionsAdapter : IShopApiOptions
{
    private readonly OrderPrintToolOption _option;

    public ShopApiOptionsAdapter(OrderPrintToolOption option)
    {
        _option = option ?? throw new ArgumentNullException(nameof(option));
    }

    private ShopSyncSettings Settings => _option.Settings.ShopSync;

    public Uri BaseUrl
    {
        get
        {
            // An empty or whitespace setting falls back to a local endpoint rather than failing
            // Uri construction.
            var raw = string.IsNullOrWhiteSpace(Settings.BaseUrl)
                ? "http://localhost/wp-json/pmnf-sync-api/v1/"
                : Settings.BaseUrl;
            // The trailing slash matters: Uri resolution of relative paths drops the last segment
            // when it is missing.
            if (!raw.EndsWith('/')) raw += "/";
            return new Uri(raw);
        }
    }

    public string ApiKey => Settings.ApiKey ?? string.Empty;
    /// <summary>
    /// Clamped so a zero or negative setting still gives at least a five second timeout.
    /// </summary>
    public TimeSpan Timeout => TimeSpan.FromSeconds(Math.Max(5, Settings.TimeoutSeconds));
    /// <summary>
    /// Chunks below 64 KiB, including zero, are raised to 64 KiB.
    /// </summary>
    public int ChunkSize => Math.Max(64 * 1024, Settings.ChunkSizeBytes);
    public int RateLimitPerMinute => 120;
    public bool VerifyServerCertificate => true;
    public string UserAgent => "RennoViaOrderPrintTool/1.0.0";
}
