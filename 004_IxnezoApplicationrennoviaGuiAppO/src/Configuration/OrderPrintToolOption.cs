/*
 * Presents one OrderPrintToolSettings object, which SettingsManager loads and saves, as the data,
 * print and kiosk option interfaces that the services consume. Every property reads from or writes
 * to the current settings object directly, so a change is visible at once but is persisted only by
 * SaveToFile. ReloadFromFile replaces that object, and all properties then show the reloaded
 * values. Text and list settings that are null come back as empty values, and
 * EnsureDirectoriesExist creates the database folder and the configured output, inbox, archive and
 * scanner folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

/// <summary>
/// Adapter: Laufzeit-Optionen kommen komplett aus OrderPrintToolSettings (JSON).
/// </summary>
public class OrderPrintToolOption : IOption, IPrintToolOptions, IKioskOptions
{
    /// <summary>
    /// No value is cached here. A write goes straight into _settings and is also seen through
    /// Settings.
    /// </summary>
    public string DatabaseFilePath
    {
        get => _settings.Database.FilePath;
        set => _settings.Database.FilePath = value;
    }

    /// <summary>
    /// Shares Print.OutputRootPath with OutputRootPath, so setting this property also changes the
    /// print output root.
    /// </summary>
    public string MediaRepositoryPath
    {
        get => _settings.Print.OutputRootPath;
        set => _settings.Print.OutputRootPath = value;
    }

    public int MediaThumbnailWidth
    {
        get => _settings.View.ThumbnailWidth;
        set => _settings.View.ThumbnailWidth = value;
    }

    public int MediaThumbnailHeight
    {
        get => _settings.View.ThumbnailHeight;
        set => _settings.View.ThumbnailHeight = value;
    }

    public string WatermarkFilePath
    {
        get => string.Empty;
        set { /* bewusst keine Verwendung - im JSON nicht vorhanden */ }
    }

    public bool DebugMode
    {
        get => _settings.Debug.Enabled;
        set => _settings.Debug.Enabled = value;
    }

    public int ViewPageSize
    {
        get => _settings.View.PageSize;
        set => _settings.View.PageSize = value;
    }

    /// <summary>Direkter Zugriff auf alle Einstellungen.</summary>
    public OrderPrintToolSettings Settings => _settings;

    // IPrintToolOptions - leere Vorlagen, wenn nicht konfiguriert.
    public IReadOnlyList<string> RawSearchRoots => _settings.Print.RawSearchRoots ?? new List<string>();
    /// <summary>
    /// When a list setting is null, each read returns a new empty list. Otherwise the settings' own
    /// list instance is returned, not a copy.
    /// </summary>
    public IReadOnlyList<string> RawExtensions => _settings.Print.RawExtensions ?? new List<string>();
    public string OutputRootPath => _settings.Print.OutputRootPath ?? string.Empty;
    public IReadOnlyList<string> DigitalPhotoCategoryNames => _settings.Print.DigitalPhotoCategoryNames ?? new List<string>();
    public IReadOnlyList<string> DigitalDataFormatNames => _settings.Print.DigitalDataFormatNames ?? new List<string>();
    public WizardLayoutSettings WizardLayout => _settings.WizardLayout;
    public List<AggregationSegmentSetting> AggregationSegments => _settings.Print.AggregationSegments;

    // IKioskOptions - leere Vorlagen, wenn nicht konfiguriert.
    public string InputWatchFolder => _settings.Kiosk.InputWatchFolder ?? string.Empty;
    public string ArchiveRoot => _settings.Kiosk.ArchiveRoot ?? string.Empty;
    public string ScannerOutputFolder => _settings.Kiosk.ScannerOutputFolder ?? string.Empty;
    /// <summary>
    /// Numeric kiosk limits are passed through as stored, with no fallback or clamping.
    /// </summary>
    public int PhotoCount => _settings.Kiosk.PhotoCount;
    public int ThumbnailSize => _settings.Kiosk.ThumbnailSize;
    public IReadOnlyList<string> InputExtensions => _settings.Kiosk.InputExtensions ?? new List<string>();
    public string MediaAttachmentCategory => _settings.Kiosk.MediaAttachmentCategory ?? string.Empty;
    public string ConfirmBaseUrl => _settings.Kiosk.ConfirmBaseUrl ?? string.Empty;
    public int PollIntervalSeconds => _settings.Kiosk.PollIntervalSeconds;
    public int MaxCopiesPerPhoto => _settings.Kiosk.MaxCopiesPerPhoto;
    public int MaxDrainAttempts => _settings.Kiosk.MaxDrainAttempts;
    public int MaxReserveAttempts => _settings.Kiosk.MaxReserveAttempts;
    public int ArchiveRetentionDays => _settings.Kiosk.ArchiveRetentionDays;
    public int InFlightGraceSeconds => _settings.Kiosk.InFlightGraceSeconds;
    public int AwaitingTtlHours => _settings.Kiosk.AwaitingTtlHours;

    /// <summary>
    /// Used only by the parameterless constructor to build the default database path.
    /// </summary>
    private const string DefaultDatabaseFileName = "orderprinttool.db";

    /// <summary>
    /// Not readonly because ReloadFromFile replaces it. A reference obtained earlier from Settings
    /// still points to the old object afterwards.
    /// </summary>
    private OrderPrintToolSettings _settings;

    public static string SettingsFilePath => SettingsManager.SettingsFilePath;

    /// <summary>
    /// Produces a settings object with only Database and Debug set, for example a database at
    /// &lt;AppData&gt;/RennoViaOrderPrintTool/Data/orderprinttool.db with debug mode off.
    /// </summary>
    public OrderPrintToolOption()
    {
        string applicationDataPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "RennoViaOrderPrintTool");

        _settings = new OrderPrintToolSettings
        {
            Database = new DatabaseSettings
            {
                FilePath = Path.Combine(applicationDataPath, "Data", DefaultDatabaseFileName)
            },
            Debug = new DebugSettings
            {
                Enabled = false
            }
        };
    }

    /// <summary>
    /// Adopts the loaded settings object as it is. LoadFromFile is the only caller shown.
    /// </summary>
    private OrderPrintToolOption(OrderPrintToolSettings settings)
    {
        _settings = settings;
    }

    /// <summary>Lädt die Werte aus den gespeicherten Einstellungen.</summary>
    public static OrderPrintToolOption LoadFromFile()
    {
        // Unlike ReloadFromFile, this method does not catch exceptions thrown by
        // SettingsManager.Load, so they reach the caller.
        return new OrderPrintToolOption(SettingsManager.Load());
    }

    /// <summary>Speichert die aktuellen Werte.</summary>
    public bool SaveToFile()
    {
        return SettingsManager.Save(_settings);
    }

    /// <summary>
    /// Verwirft ungespeicherte Änderungen und lädt die Werte erneut. Gibt False
    /// zurück, wenn das Laden fehlschlägt.
    /// </summary>
    public bool ReloadFromFile()
    {
        try
        {
            // _settings is assigned only after Load returns, so when loading throws, the previous
            // values stay in effect.
            _settings = SettingsManager.Load();
            return true;
        }
        catch
        {
            return false;
        }
    }

    public string ConnectionString
    {
        get
        {
            // For example, a database path of C:\Data\orderprinttool.db gives "Data
            // Source=C:\Data\orderprinttool.db".
            return "Data Source=" + DatabaseFilePath;
        }
    }

    /// <summary>
    /// Legt die konfigurierten Ordner an (DB-Ordner, Ausgabe, Inbox, Archiv, Scanner-Quelle).
    /// Idempotent (vorhandene Ordner bleiben unberührt).
    /// </summary>
    public void EnsureDirectoriesExist()
    {
        // GetDirectoryName returns null or empty for a root path or a bare file name, and then
        // nothing is created. Unlike the other folders, a failure here is not caught and throws.
        string? databaseDirectory = Path.GetDirectoryName(DatabaseFilePath);
        if (!string.IsNullOrEmpty(databaseDirectory) && !Directory.Exists(databaseDirectory))
        {
            Directory.CreateDirectory(databaseDirectory);
        }

        // These read the raw settings values, and TryCreate skips the null ones.
        TryCreate(_settings.Print.OutputRootPath);
        TryCreate(_settings.Kiosk.InputWatchFolder);
        TryCreate(_settings.Kiosk.ArchiveRoot);
        TryCreate(_settings.Kiosk.ScannerOutputFolder);
    }

    /// <summary>Best-effort: bereits vorhandene oder nicht anlegbare (ungültige/nicht beschreibbare) Pfade werden stillschweigend ignoriert.</summary>
    private static void TryCreate(string? path)
    {
        // Blank paths and folders that already exist return early, so repeated calls do nothing.
        if (string.IsNullOrWhiteSpace(path) || Directory.Exists(path))
        {
            return;
        }

        try
        {
            Directory.CreateDirectory(path);
        }
        catch
        {
            // stiller Fehler
        }
    }
}
