/*
 * Presents ShopSyncSettings as IShopApiOptions. Every property reads the current settings when it
 * is accessed, so values edited at runtime show through. Blank or too-small values are replaced: a
 * local fallback URL, a trailing slash, and floors on the timeout and chunk size.
 */
using System;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration
{
    /// <summary>
    /// Adapter, který převádí <see cref="ShopSyncSettings"/> (per-machine JSON) na
    /// <see cref="IShopApiOptions"/> kontrakt v Integration.Itfc.
    /// </summary>
    public class ShopApiOptionsAdapter : IShopApiOptions
    {
        private readonly OrderPrintToolOption _option;

        public ShopApiOptionsAdapter(OrderPrintToolOption option)
        {
            _option = option ?? throw new ArgumentNullException(nameof(option));
        }

        /// <summary>
        /// Looked up on each access rather than stored, so a replaced ShopSync object is picked up.
        /// </summary>
        private ShopSyncSettings Settings => _option.Settings.ShopSync;

        public Uri BaseUrl
        {
            get
            {
                // A blank or whitespace-only BaseUrl falls back to a localhost address.
                var raw = string.IsNullOrWhiteSpace(Settings.BaseUrl)
                    ? "http://localhost/wp-json/pmnf-sync-api/v1/"
                    : Settings.BaseUrl;
                // With a trailing slash, relative paths resolved against the Uri are appended
                // instead of replacing the last path segment.
                if (!raw.EndsWith('/')) raw += "/";
                return new Uri(raw);
            }
        }

        public string ApiKey => Settings.ApiKey ?? string.Empty;

        /// <summary>
        /// The floor is 5 seconds: 0 or 3 becomes 5 s, while the default of 30 is kept.
        /// </summary>
        public TimeSpan Timeout => TimeSpan.FromSeconds(Math.Max(5, Settings.TimeoutSeconds));

        /// <summary>
        /// The floor is 64 KiB (65536 bytes); the default of 1048576 bytes passes unchanged.
        /// </summary>
        public int ChunkSize => Math.Max(64 * 1024, Settings.ChunkSizeBytes);

        // Pevné hodnoty mimo per-machine JSON Settings.
        public int RateLimitPerMinute => 120;
        public bool VerifyServerCertificate => true;
        public string UserAgent => "RennoViaOrderPrintTool/1.0.0";
    }
}
