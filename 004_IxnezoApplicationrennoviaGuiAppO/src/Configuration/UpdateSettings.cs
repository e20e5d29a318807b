using System.Collections.Generic;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

/// <summary>Configuration section for the client-driven update mechanism (ADR-0020).</summary>
public class UpdateSettings
{
    /// <summary>Whether the update mechanism is active at all.</summary>
    public bool Enabled { get; set; } = true;

    /// <summary>URL of the Shop manifest endpoint.</summary>
    public string ManifestUrl { get; set; } = string.Empty;

    /// <summary>Automatically check for updates at application startup.</summary>
    public bool CheckOnStartup { get; set; } = true;

    /// <summary>Minimum interval between passive checks, in hours.</summary>
    public int CheckIntervalHours { get; set; } = 24;

    /// <summary>Automatically download a detected, non-skipped update.</summary>
    public bool AutoDownload { get; set; } = true;

    /// <summary>
    /// Automatically apply a downloaded update. Defaults to <c>false</c>.
    /// </summary>
    public bool AutoInstall { get; set; }

    /// <summary>RSA public key used to verify the manifest signature.</summary>
    public string PublicKeyPem { get; set; } = string.Empty;

    /// <summary>HTTP request timeout, in seconds, for the manifest check.</summary>
    public int HttpTimeoutSeconds { get; set; } = 60;

    /// <summary>Versions the user chose to skip.</summary>
    public List<string> SkippedVersions { get; set; } = new();
}
