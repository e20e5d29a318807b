using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

/// <summary>
/// Manages saving and loading OrderPrintTool settings to/from JSON file
/// </summary>
public static class SettingsManager
{
    private const string AppFolderName = "RennoViaOrderPrintTool";
    private const string SettingsFileName = "settings.json";

    /// <summary>
    /// With camelCase names and enums written as strings, the file stays human-editable. Null
    /// properties are left out when saving.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter() }
    };

    /// <summary>
    /// Gets the settings directory path
    /// </summary>
    public static string SettingsDirectory =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppFolderName);

    /// <summary>
    /// Gets the full path to the settings file
    /// </summary>
    public static string SettingsFilePath => Path.Combine(SettingsDirectory, SettingsFileName);

    /// <summary>
    /// Loads settings from the JSON file. Returns default settings if file doesn't exist.
    /// </summary>
    public static OrderPrintToolSettings Load()
    {
        try
        {
            if (File.Exists(SettingsFilePath))
            {
                var json = File.ReadAllText(SettingsFilePath);
                // A section missing from the file keeps its property initializer, but an explicit
                // null in JSON overwrites it with null. The assignments below repair that.
                var settings = JsonSerializer.Deserialize<OrderPrintToolSettings>(json, JsonOptions);
                // A file containing just the JSON literal null deserializes to null and falls
                // through to the defaults.
                if (settings != null)
                {
                    // Ensure all sub-objects are initialized (for settings files from older versions)
                    settings.Database ??= new DatabaseSettings();
                    settings.Debug ??= new DebugSettings();
                    settings.View ??= new ViewSettings();
                    settings.ShopSync ??= new ShopSyncSettings();
                    settings.Update ??= new UpdateSettings();
                    settings.Logging ??= new LoggingSettings();
                    settings.Print ??= new PrintSettings();
                    settings.WizardLayout ??= new WizardLayoutSettings();
                    settings.Kiosk ??= new KioskSettings();
                    // This runs after the ??= step above, so Print is never null at this point.
                    NormalisePrintSettings(settings.Print);
                    return settings;
                }
            }
        }
        catch
        {
            // Ignore errors, return defaults
        }

        // Any read or parse error, including corrupt JSON, silently yields defaults. The file on
        // disk is not rewritten here.
        return CreateDefault();
    }

    /// <summary>
    /// Saves settings to the JSON file
    /// </summary>
    public static bool Save(OrderPrintToolSettings settings)
    {
        try
        {
            if (!Directory.Exists(SettingsDirectory))
            {
                Directory.CreateDirectory(SettingsDirectory);
            }

            var json = JsonSerializer.Serialize(settings, JsonOptions);
            File.WriteAllText(SettingsFilePath, json);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Ensures the settings file exists with default settings if it doesn't
    /// </summary>
    public static bool EnsureSettingsFileExists()
    {
        if (File.Exists(SettingsFilePath))
        {
            return false;
        }

        // Returns the result of Save, so this is false when the write failed.
        return Save(CreateDefault());
    }

    /// <summary>
    /// Upgrades <see cref="PrintSettings"/> in-place. An empty / unknown
    /// <see cref="PrintSettings.LabelGroupMode"/> defaults to AllInOne, and an
    /// empty destination template falls back to the default template.
    /// </summary>
    internal static void NormalisePrintSettings(PrintSettings print)
    {
        if (print == null)
        {
            return;
        }

        // The parse is case-insensitive and the value is kept as written, so "allinone" is not
        // rewritten to canonical case. Enum.TryParse also accepts numeric strings, so those are
        // kept as well.
        if (string.IsNullOrWhiteSpace(print.LabelGroupMode)
            || !Enum.TryParse<LabelGroupMode>(print.LabelGroupMode, ignoreCase: true, out _))
        {
            print.LabelGroupMode = nameof(LabelGroupMode.AllInOne);
        }

        if (string.IsNullOrWhiteSpace(print.LabelDestinationTemplate))
        {
            // Only empty or whitespace values are replaced; any non-empty template is kept
            // unvalidated.
            print.LabelDestinationTemplate = "labels_{timestamp}{product_cat:_$0}.xlsx";
        }
    }

    private static OrderPrintToolSettings CreateDefault()
    {
        // This is the same folder as SettingsDirectory, so the database defaults to a Data
        // subfolder beside settings.json.
        var appDataPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            AppFolderName);

        // Only the database path and debug flag are set explicitly. Every other section comes from
        // its property initializer.
        return new OrderPrintToolSettings
        {
            Database = new DatabaseSettings
            {
                FilePath = Path.Combine(appDataPath, "Data", "orderprinttool.db")
            },
            Debug = new DebugSettings
            {
                Enabled = false
            }
        };
    }
}
