using System.Reflection;
using System.Text.Json;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Logging;
using Avalonia.Threading;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views;
using OrderPrintTool.Tests.Support;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(HeadlessApp))]

namespace OrderPrintTool.Tests.Support;

/// <summary>
/// The program's App on the headless platform. Settings file, database and kiosk folders go to the test
/// config folder (<see cref="TestConfig"/>); the shop is the stand-in, started here for the whole session.
/// </summary>
public static class HeadlessApp
{
    public static readonly ClassicDesktopStyleApplicationLifetime Desktop = new() { ShutdownMode = ShutdownMode.OnExplicitShutdown };
    public static readonly BindingErrorSink Errors = new();
    public static readonly string ConfigDir = TestConfig.Dir;
    public static readonly string KioskInput = Directory.CreateDirectory(Path.Combine(ConfigDir, "kiosk-in")).FullName;
    private static readonly ShopStandInFixture Shop = new();

    public static AppBuilder BuildAvaloniaApp()
    {
        Shop.InitializeAsync().GetAwaiter().GetResult();
        AppDomain.CurrentDomain.ProcessExit += (_, _) => Shop.DisposeAsync().GetAwaiter().GetResult();
        Logger.Sink = Errors;
        return AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
    }

    /// <summary>
    /// Gives App the desktop lifetime Program starts it with (the headless session sets up none), writes its
    /// settings file and runs its startup once, then waits until the splash has been swapped for the main
    /// window. A failed startup shows its error for 5 s and then ends the test process (Environment.Exit(1)).
    /// </summary>
    public static async Task<MainWindow> MainWindowAsync()
    {
        var app = Application.Current!;
        if (app.ApplicationLifetime == null)
        {
            WriteSettings();
            typeof(Application).GetField("_applicationLifetime", BindingFlags.NonPublic | BindingFlags.Instance)!
                .SetValue(app, Desktop);
            app.OnFrameworkInitializationCompleted();
        }

        await TestConfig.Until(() => Desktop.MainWindow is MainWindow);
        await Settle();
        return (MainWindow)Desktop.MainWindow!;
    }

    /// <summary>Lets bindings and queued UI work run.</summary>
    public static async Task Settle()
    {
        await Task.Delay(300);
        Dispatcher.UIThread.RunJobs();
    }

    private static void WriteSettings()
    {
        var folder = Directory.CreateDirectory(Path.Combine(ConfigDir, "RennoViaOrderPrintTool")).FullName;
        File.WriteAllText(Path.Combine(folder, "settings.json"), JsonSerializer.Serialize(new
        {
            database = new { filePath = Path.Combine(folder, "Data", "orderprinttool.db") },
            shopSync = new { baseUrl = Shop.BaseUrl, apiKey = Shop.ApiKey },
            update = new { enabled = false },
            kiosk = new
            {
                inputWatchFolder = KioskInput,
                archiveRoot = Path.Combine(ConfigDir, "kiosk-archive"),
                scannerOutputFolder = Path.Combine(ConfigDir, "kiosk-scanner"),
                confirmBaseUrl = Shop.BaseUrl + "kiosk/confirm/",
                photoCount = 2,
            },
        }));
    }
}

/// <summary>Collects what Avalonia logs about bindings at warning level and above.</summary>
public sealed class BindingErrorSink : ILogSink
{
    public List<string> Messages { get; } = new();

    public bool IsEnabled(LogEventLevel level, string area) =>
        level >= LogEventLevel.Warning && area == LogArea.Binding;

    public void Log(LogEventLevel level, string area, object? source, string messageTemplate) =>
        Log(level, area, source, messageTemplate, Array.Empty<object?>());

    public void Log(LogEventLevel level, string area, object? source, string messageTemplate, params object?[] propertyValues)
    {
        if (IsEnabled(level, area))
            lock (Messages) Messages.Add($"{source}: {messageTemplate} {string.Join(", ", propertyValues)}");
    }
}
