/*
 * Holds the result of an update check: whether a newer version exists, the current and latest
 * version strings, and the download URL, SHA-256, byte size, platform, optional signature and
 * optional release-notes link. Non-nullable strings start as "" rather than null.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Dtos
{
    public class UpdateInfoDto : IDto
    {
        public bool IsNewer { get; set; }
        public string CurrentVersion { get; set; } = string.Empty;
        public string LatestVersion { get; set; } = string.Empty;
        public string Url { get; set; } = string.Empty;
        public string Sha256 { get; set; } = string.Empty;
        public long Size { get; set; }
        public string Platform { get; set; } = string.Empty;
        public string? Signature { get; set; }
        public string? ReleaseNotesUrl { get; set; }
    }
}
