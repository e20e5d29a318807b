using System.Collections.Generic;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

/// <summary>
/// Settings for OrderPrintTool persisted to JSON
/// </summary>
public class OrderPrintToolSettings
{
    /// <summary>Database settings.</summary>
    public DatabaseSettings Database { get; set; } = new();
    /// <summary>Diagnostic / debug settings.</summary>
    public DebugSettings Debug { get; set; } = new();
    /// <summary>Grid view settings.</summary>
    public ViewSettings View { get; set; } = new();
    /// <summary>ShopSync HTTP client settings.</summary>
    public ShopSyncSettings ShopSync { get; set; } = new();
    /// <summary>Print tool settings.</summary>
    public PrintSettings Print { get; set; } = new();
    /// <summary>Self-update settings (manifest URL + polling cadence + skip-version list).</summary>
    public UpdateSettings Update { get; set; } = new();
    /// <summary>File logging settings.</summary>
    public LoggingSettings Logging { get; set; } = new();
    /// <summary>UI language override.</summary>
    public string UICulture { get; set; } = string.Empty;
    /// <summary>Wizard layout settings.</summary>
    public WizardLayoutSettings WizardLayout { get; set; } = new();
    /// <summary>Photo kiosk settings.</summary>
    public KioskSettings Kiosk { get; set; } = new();
}

/// <summary>
/// Database configuration settings
/// </summary>
public class DatabaseSettings
{
    /// <summary>Full path of the SQLite database file.</summary>
    public string FilePath { get; set; } = string.Empty;
}

/// <summary>
/// Debug configuration settings
/// </summary>
public class DebugSettings
{
    /// <summary>Whether debug mode is enabled.</summary>
    public bool Enabled { get; set; }
}

/// <summary>
/// Grid view behaviour.
/// </summary>
public class ViewSettings
{
    /// <summary>Rows per grid page.</summary>
    public int PageSize { get; set; } = 50;

    /// <summary>Hover-preview thumbnail width in pixels.</summary>
    public int ThumbnailWidth { get; set; } = 200;

    /// <summary>Hover-preview thumbnail height in pixels.</summary>
    public int ThumbnailHeight { get; set; } = 200;
}

/// <summary>
/// ShopSync API client configuration, persisted in settings.json.
/// </summary>
public class ShopSyncSettings
{
    /// <summary>Whether ShopSync is enabled.</summary>
    public bool Enabled { get; set; }
    /// <summary>Origin URL of the Shop API.</summary>
    public string BaseUrl { get; set; } = string.Empty;
    /// <summary>API key used for ShopSync requests.</summary>
    public string ApiKey { get; set; } = string.Empty;

    /// <summary>Per-request HTTP timeout in seconds.</summary>
    public int TimeoutSeconds { get; set; } = 30;

    /// <summary>
    /// Maximum raw image bytes per image batch chunk.
    /// </summary>
    public int ChunkSizeBytes { get; set; } = 1_048_576;
}

/// <summary>
/// Self-update settings persisted to settings.json. Carries the manifest URL,
/// the polling cadence, and the "skip these versions" list.
/// </summary>
public class UpdateSettings
{
    /// <summary>Whether updates are installed automatically.</summary>
    public bool AutoInstall { get; set; }

    /// <summary>
    /// Global switch for update checks.
    /// </summary>
    public bool Enabled { get; set; } = true;

    /// <summary>
    /// Absolute URL of the update manifest JSON.
    /// </summary>
    public string ManifestUrl { get; set; } = string.Empty;

    /// <summary>
    /// When true (default), <see cref="UpdateCheckTimer"/> runs a check at startup.
    /// </summary>
    public bool CheckOnStartup { get; set; } = true;

    /// <summary>
    /// Polling cadence in hours.
    /// </summary>
    public int CheckIntervalHours { get; set; } = 24;

    /// <summary>
    /// Whether updates are downloaded automatically.
    /// </summary>
    public bool AutoDownload { get; set; } = true;

    /// <summary>
    /// PEM blob of the update-signing public key.
    /// </summary>
    public string PublicKeyPem { get; set; } = string.Empty;

    /// <summary>
    /// Version strings the user explicitly opted out of via "Skip this
    /// version".
    /// </summary>
    public List<string> SkippedVersions { get; set; } = new();

    /// <summary>
    /// HTTP timeout (seconds) for update requests.
    /// </summary>
    public int HttpTimeoutSeconds { get; set; } = 60;
}

/// <summary>
/// File logging settings.
/// </summary>
public class LoggingSettings
{
    /// <summary>
    /// Whether log events are written to a file. On by default.
    /// </summary>
    public bool FileEnabled { get; set; } = true;

    /// <summary>Minimum level written to the log file. One of Trace, Debug, Information, Warning, Error, Critical, None.</summary>
    public string MinLevel { get; set; } = "Information";

    /// <summary>Number of days log files are kept.</summary>
    public int RetentionDays { get; set; } = 14;
}
