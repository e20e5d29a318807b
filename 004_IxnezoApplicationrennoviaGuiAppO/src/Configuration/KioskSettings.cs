/*
 * Photo kiosk settings: the watched input folder, archive and scanner folders, photo count and
 * thumbnail size, accepted extensions, and confirmation address. They also hold limits for
 * polling, copies, retry attempts, archive retention and time windows; the unit of each limit is
 * given in its name.
 */
using System.Collections.Generic;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration
{
    /// <summary>
    /// Nastavení fotokiosku.
    /// </summary>
    public class KioskSettings
    {
        /// <summary>Sledovaná složka pro vstupní fotky.</summary>
        public string InputWatchFolder { get; set; } = string.Empty;
        /// <summary>Archivační kořenová složka.</summary>
        public string ArchiveRoot { get; set; } = string.Empty;
        /// <summary>
        /// Empty by default, like the other folder paths.
        /// </summary>
        public string ScannerOutputFolder { get; set; } = string.Empty;

        /// <summary>Počet fotek pro výběr.</summary>
        public int PhotoCount { get; set; } = 4;
        public int ThumbnailSize { get; set; } = 1200;
        /// <summary>
        /// Lower-case with a leading dot, in the same style as PrintSettings.RawExtensions.
        /// </summary>
        public List<string> InputExtensions { get; set; } = new() { ".jpg", ".jpeg", ".png" };

        /// <summary>
        /// Empty by default.
        /// </summary>
        public string MediaAttachmentCategory { get; set; } = string.Empty;
        /// <summary>Base URL pro potvrzení.</summary>
        public string ConfirmBaseUrl { get; set; } = string.Empty;

        /// <summary>
        /// Defaults: polling every 30 seconds, at most 99 copies per photo, 5 drain and 3 reserve
        /// attempts, 30-day archive retention, a 300-second grace period and a 24-hour TTL.
        /// </summary>
        public int PollIntervalSeconds { get; set; } = 30;
        public int MaxCopiesPerPhoto { get; set; } = 99;
        public int MaxDrainAttempts { get; set; } = 5;
        public int MaxReserveAttempts { get; set; } = 3;
        public int ArchiveRetentionDays { get; set; } = 30;
        public int InFlightGraceSeconds { get; set; } = 300;
        public int AwaitingTtlHours { get; set; } = 24;
    }
}
