using Avalonia;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using System;
using System.IO;
using System.Globalization;
using System.Text.Json;
using System.Threading;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool;

/// <summary>
/// Program.
/// </summary>
internal class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        // Culture must be set before Avalonia starts so resource strings and formatting pick up
        // the saved language from the first window.
        ApplyUICulture();
        // Initializes the native SQLite provider once, before any database access through Entity
        // Framework Core.
        SQLitePCL.Batteries.Init();
        BuildAvaloniaApp()
            .StartWithClassicDesktopLifetime(args);
    }

    private static void ApplyUICulture()
    {
        try
        {
            var settingsPath = SettingsManager.SettingsFilePath;
            if (!File.Exists(settingsPath))
                return;

            // Reads the settings JSON directly because settings services are not built yet; a
            // missing file, key or blank value keeps the system culture.
            using var doc = JsonDocument.Parse(File.ReadAllText(settingsPath));
            if (!doc.RootElement.TryGetProperty("uiCulture", out var cultureElement))
                return;

            var cultureName = cultureElement.GetString();
            if (string.IsNullOrWhiteSpace(cultureName))
                return;

            // An unknown culture name throws here and is swallowed below, so startup continues
            // with defaults.
            var culture = CultureInfo.GetCultureInfo(cultureName);
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            // Defaults cover threads created later, which do not inherit the current thread's
            // culture.
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
        }
        catch
        {
            // Keep startup resilient; invalid culture shouldn't prevent app launch.
        }
    }

    // Avalonia configuration, don't remove; also used by visual designer.
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace();
}
