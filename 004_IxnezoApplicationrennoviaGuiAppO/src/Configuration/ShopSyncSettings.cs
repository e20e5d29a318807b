/*
 * Per-machine settings for talking to the shop API: on/off flag, base address, API key, request
 * timeout and upload chunk size. ShopApiOptionsAdapter reads them and enforces floors on the
 * timeout and chunk size.
 */
namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration
{
    public class ShopSyncSettings
    {
        /// <summary>Zda je syncer aktivní.</summary>
        public bool Enabled { get; set; }

        /// <summary>Base URL Shop API.</summary>
        public string BaseUrl { get; set; } = string.Empty;

        /// <summary>Statický API klíč.</summary>
        public string ApiKey { get; set; } = string.Empty;

        /// <summary>Timeout per request v sekundách.</summary>
        public int TimeoutSeconds { get; set; } = 30;

        /// <summary>Velikost chunku při multipart uploadu v bajtech.</summary>
        public int ChunkSizeBytes { get; set; } = 1_048_576;
    }
}
