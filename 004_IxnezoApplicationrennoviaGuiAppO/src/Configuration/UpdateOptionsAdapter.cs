/*
 * Presents UpdateSettings as IUpdateOptions, reading the current settings on each access. It turns
 * null strings into empty ones and a null skip list into an empty list. It also clamps the check
 * interval to at least 0 and the HTTP timeout to at least 5 seconds.
 */
using System;
using System.Collections.Generic;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

/// <summary>
/// Thins the GUI-side <see cref="UpdateSettings"/> (per-machine JSON) into the
/// <see cref="IUpdateOptions"/> business contract (ADR-0020).
/// </summary>
public class UpdateOptionsAdapter : IUpdateOptions
{
    private readonly OrderPrintToolOption _option;

    public UpdateOptionsAdapter(OrderPrintToolOption option)
    {
        _option = option ?? throw new ArgumentNullException(nameof(option));
    }

    private UpdateSettings Settings => _option.Settings.Update;

    public bool Enabled => Settings.Enabled;
    public string ManifestUrl => Settings.ManifestUrl ?? string.Empty;
    public bool CheckOnStartup => Settings.CheckOnStartup;
    /// <summary>
    /// A negative interval such as -3 becomes 0.
    /// </summary>
    public int CheckIntervalHours => Math.Max(0, Settings.CheckIntervalHours);
    public bool AutoDownload => Settings.AutoDownload;
    public bool AutoInstall => Settings.AutoInstall;
    public string PublicKeyPem => Settings.PublicKeyPem ?? string.Empty;
    public int HttpTimeoutSeconds => Math.Max(5, Settings.HttpTimeoutSeconds);
    public string StagingDir => Path.Combine(SettingsManager.SettingsDirectory, "Updates");
    /// <summary>
    /// Returns the settings' own list when it is not null.
    /// </summary>
    public IReadOnlyList<string> SkippedVersions =>
        Settings.SkippedVersions ?? new List<string>();
}
