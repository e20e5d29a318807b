using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;
using System;
using System.Collections.Generic;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

/// <summary>
/// Maps stored update settings onto IUpdateOptions, replacing nulls with empty values and clamping
/// numbers.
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
    /// Negative intervals become zero; zero passes through unchanged.
    /// </summary>
    public int CheckIntervalHours => Math.Max(0, Settings.CheckIntervalHours);
    public bool AutoDownload => Settings.AutoDownload;
    public bool AutoInstall => Settings.AutoInstall;
    public string PublicKeyPem => Settings.PublicKeyPem ?? string.Empty;
    /// <summary>
    /// Enforces a five second minimum, so zero or negative settings never reach the HTTP client.
    /// </summary>
    public int HttpTimeoutSeconds => Math.Max(5, Settings.HttpTimeoutSeconds);
    /// <summary>
    /// A null list is exposed as empty so callers can enumerate without a null check.
    /// </summary>
    public IReadOnlyList<string> SkippedVersions => Settings.SkippedVersions ?? [];
}
