/*
 * Read-only update settings. ManifestUrl and PublicKeyPem are nullable, so consumers must handle
 * them being absent.
 */
namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;

public interface IUpdateOptions
{
    bool Enabled { get; }
    string? ManifestUrl { get; }
    bool CheckOnStartup { get; }
    int CheckIntervalHours { get; }
    bool AutoDownload { get; }
    bool AutoInstall { get; }
    string? PublicKeyPem { get; }
    int HttpTimeoutSeconds { get; }
    IReadOnlyList<string> SkippedVersions { get; }
}
