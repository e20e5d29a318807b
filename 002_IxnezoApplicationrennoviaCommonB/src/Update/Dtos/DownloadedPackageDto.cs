/*
 * Describes a downloaded update package: its version, staging directory, zip file path and SHA-256
 * text, each defaulting to an empty string.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Dtos
{
    public class DownloadedPackageDto : IDto
    {
        public string Version { get; set; } = string.Empty;
        public string StageDir { get; set; } = string.Empty;
        public string ZipPath { get; set; } = string.Empty;
        public string Sha256 { get; set; } = string.Empty;
    }
}
