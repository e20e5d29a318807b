namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;

using System.Collections.Generic;

/// <summary>
/// Update settings.
/// </summary>
public interface IUpdateOptions
{
    bool Enabled { get; }
    string ManifestUrl { get; }
    bool CheckOnStartup { get; }
    int CheckIntervalHours { get; }
    bool AutoDownload { get; }
    bool AutoInstall { get; }
    /// <summary>
    /// PublicKeyPem is the PEM key handed to the file verifier.
    /// </summary>
    string PublicKeyPem { get; }
    int HttpTimeoutSeconds { get; }
    /// <summary>
    /// StagingDir is the folder downloaded packages are written to before install.
    /// </summary>
    string StagingDir { get; }
    /// <summary>
    /// SkippedVersions lists versions the user chose not to install.
    /// </summary>
    IReadOnlyList<string> SkippedVersions { get; }
}
