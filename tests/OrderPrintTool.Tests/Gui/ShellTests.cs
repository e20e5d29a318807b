using System.Reflection;
using System.Text.Json;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Logging;
using Avalonia.Threading;
using Avalonia.LogicalTree;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views.Wizard;
using OrderPrintTool.Tests.Gui;
using OrderPrintTool.Tests.Support;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(HeadlessApp))]

namespace OrderPrintTool.Tests.Gui;

/// <summary>
/// The program's App on the headless platform. Settings file, database and kiosk folders go to a
/// temp config folder; the shop is the stand-in, started here for the whole session.
/// </summary>
public static class HeadlessApp
{
    public static readonly ClassicDesktopStyleApplicationLifetime Desktop = new() { ShutdownMode = ShutdownMode.OnExplicitShutdown };
    public static readonly BindingErrorSink Errors = new();
    public static readonly string ConfigDir = Directory.CreateTempSubdirectory("opt-gui-").FullName;
    public static readonly string KioskInput = Directory.CreateDirectory(Path.Combine(ConfigDir, "kiosk-in")).FullName;

    public static AppBuilder BuildAvaloniaApp()
    {
        var shop = new ShopStandInFixture();
        shop.InitializeAsync().GetAwaiter().GetResult();
        AppDomain.CurrentDomain.ProcessExit += (_, _) => shop.DisposeAsync().GetAwaiter().GetResult();

        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigDir);
        var folder = Directory.CreateDirectory(Path.Combine(ConfigDir, "RennoViaOrderPrintTool")).FullName;
        File.WriteAllText(Path.Combine(folder, "settings.json"), JsonSerializer.Serialize(new
        {
            database = new { filePath = Path.Combine(folder, "Data", "orderprinttool.db") },
            shopSync = new { baseUrl = shop.BaseUrl, apiKey = shop.ApiKey },
            update = new { enabled = false },
            kiosk = new
            {
                inputWatchFolder = KioskInput,
                archiveRoot = Path.Combine(ConfigDir, "kiosk-archive"),
                scannerOutputFolder = Path.Combine(ConfigDir, "kiosk-scanner"),
                confirmBaseUrl = shop.BaseUrl + "kiosk/confirm/",
                photoCount = 2,
            },
        }));
        Logger.Sink = Errors;

        return AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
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

/// <summary>
/// The shell as Program starts it: App's splash startup, then the main window and its Home tiles.
/// </summary>
public sealed class ShellTests
{
    [AvaloniaFact]
    public async Task Startup_shows_home_and_each_tile_opens_its_screen()
    {
        var main = await MainWindowAsync();
        var shell = (MainWindowViewModel)main.DataContext!;
        Assert.True(File.Exists(Path.Combine(HeadlessApp.ConfigDir, "RennoViaOrderPrintTool", "Data", "orderprinttool.db")));
        var expected = new[] { typeof(PullView), typeof(BatchWizardView), typeof(InPrintQueueView), typeof(KioskView) };

        for (var i = 0; i < expected.Length; i++)
        {
            var tiles = Tiles(Assert.IsType<HomeView>(Host(main).Content));
            Assert.Equal(4, tiles.Count);
            tiles[i].Command!.Execute(null);
            await Settle();
            Assert.IsType(expected[i], Host(main).Content);

            await shell.ShowHomeAsync();
            await Settle();
        }

        Assert.Empty(HeadlessApp.Errors.Messages);
    }

    [AvaloniaFact]
    public async Task Chrome_buttons_open_settings_sync_queue_and_update_windows()
    {
        var main = await MainWindowAsync();
        var chrome = main.GetLogicalDescendants().OfType<Button>().Where(b => b.Classes.Contains("toolbar")).ToList();

        chrome.Single(b => b.Name == "SyncBadgeButton").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        chrome.Single(b => Equals(b.Content, "⚙")).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        _ = UpdateDialog.ShowDialog(main);
        await Settle();

        var windows = main.OwnedWindows.ToList();
        Assert.Single(windows.OfType<SyncQueueWindow>());
        Assert.Single(windows.OfType<SettingsDialog>());
        Assert.Single(windows.OfType<UpdateDialog>());
        windows.ForEach(w => w.Close());
        await Settle();
        Assert.Empty(HeadlessApp.Errors.Messages);
    }

    [AvaloniaFact]
    public async Task Kiosk_confirm_shows_the_qr_code_of_the_new_shipment()
    {
        var main = await MainWindowAsync();
        var shell = (MainWindowViewModel)main.DataContext!;
        foreach (var name in new[] { "a.jpg", "b.jpg" })
        {
            using var image = new Image<Rgb24>(80, 60);
            image.SaveAsJpeg(Path.Combine(HeadlessApp.KioskInput, name));
        }

        shell.ShowKioskCommand.Execute(null);
        await Settle();
        var kiosk = (KioskViewModel)Assert.IsType<KioskView>(Host(main).Content).DataContext!;
        await Until(() => kiosk.Files.Count == 2);
        foreach (var file in kiosk.Files.ToList())
            kiosk.ToggleSelectionCommand.Execute(file);
        kiosk.ConfirmSelectionCommand.Execute(null);
        await Until(() => kiosk.IsResultStage || kiosk.HasProcessingError);

        Assert.True(kiosk.IsResultStage, kiosk.StatusMessage);
        Assert.NotNull(kiosk.QrImage);
        Assert.EndsWith("kiosk/confirm/" + kiosk.AggregationCode, kiosk.ConfirmUrl);
        Assert.Empty(Directory.GetFiles(HeadlessApp.KioskInput));
        await shell.ShowHomeAsync();
        Assert.Empty(HeadlessApp.Errors.Messages);
    }

    /// <summary>
    /// Gives App the desktop lifetime Program starts it with (the headless session sets up none),
    /// runs its startup once and waits until the splash has been swapped for the main window.
    /// </summary>
    private static async Task<MainWindow> MainWindowAsync()
    {
        var app = Application.Current!;
        if (app.ApplicationLifetime == null)
        {
            typeof(Application).GetField("_applicationLifetime", BindingFlags.NonPublic | BindingFlags.Instance)!
                .SetValue(app, HeadlessApp.Desktop);
            app.OnFrameworkInitializationCompleted();
        }

        for (var i = 0; i < 200 && HeadlessApp.Desktop.MainWindow is not MainWindow; i++)
            await Task.Delay(50);

        var main = Assert.IsType<MainWindow>(HeadlessApp.Desktop.MainWindow);
        await Settle();
        return main;
    }

    private static async Task Until(Func<bool> condition)
    {
        for (var i = 0; i < 200 && !condition(); i++)
            await Task.Delay(50);
    }

    private static async Task Settle()
    {
        await Task.Delay(300);
        Dispatcher.UIThread.RunJobs();
    }

    private static ContentControl Host(MainWindow main) => main.FindControl<ContentControl>("ScreenHost")!;

    private static List<Button> Tiles(HomeView home) =>
        home.GetLogicalDescendants().OfType<Button>().Where(b => b.Classes.Contains("hero")).ToList();
}
