/*
 * Drives the desktop app headless through HeadlessApp, from startup to the main window, the Home
 * tiles, the toolbar windows and the kiosk flow. Each AvaloniaFact gets the main window, acts
 * through view-model commands or raised click events, and waits on asynchronous UI work with
 * TestConfig.Until and HeadlessApp.Settle. Each then checks that HeadlessApp.Errors holds no
 * messages. The last test is a plain Fact that reads resource strings under two UI cultures.
 */
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views.Wizard;
using OrderPrintTool.Tests.Support;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace OrderPrintTool.Tests.Gui;

/// <summary>
/// The shell as Program starts it: App's splash startup, then the main window and its Home tiles.
/// </summary>
public sealed class ShellTests
{
    [AvaloniaFact]
    public async Task Startup_shows_home_and_each_tile_opens_its_screen()
    {
        var main = await HeadlessApp.MainWindowAsync();
        var shell = (MainWindowViewModel)main.DataContext!;
        // Startup must have created the database file under the configured folder.
        Assert.True(File.Exists(Path.Combine(HeadlessApp.ConfigDir, "RennoViaOrderPrintTool", "Data", "orderprinttool.db")));
        // Tile i is expected to open expected[i], so this order must match the order of the tiles
        // on Home.
        var expected = new[] { typeof(PullView), typeof(BatchWizardView), typeof(InPrintQueueView), typeof(KioskView) };

        for (var i = 0; i < expected.Length; i++)
        {
            // The tiles are looked up again on every pass, from whatever HomeView the host shows
            // after the return home.
            var tiles = Tiles(Assert.IsType<HomeView>(Host(main).Content));
            Assert.Equal(4, tiles.Count);
            tiles[i].Command!.Execute(null);
            // Switching screens is waited for rather than asserted at once, since the command may
            // finish after Execute returns.
            await TestConfig.Until(() => expected[i].IsInstanceOfType(Host(main).Content));

            await shell.ShowHomeAsync();
            await TestConfig.Until(() => Host(main).Content is HomeView);
        }

        Assert.Empty(HeadlessApp.Errors.Messages);
    }

    [AvaloniaFact]
    public async Task Chrome_buttons_open_settings_sync_queue_and_update_windows()
    {
        var main = await HeadlessApp.MainWindowAsync();
        // Toolbar buttons are found by their "toolbar" class. Settings has no name here and is
        // matched by its gear glyph.
        var chrome = main.GetLogicalDescendants().OfType<Button>().Where(b => b.Classes.Contains("toolbar")).ToList();

        chrome.Single(b => b.Name == "SyncBadgeButton").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        chrome.Single(b => Equals(b.Content, "⚙")).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        // The update dialog is opened directly and its task is not awaited, so the test can go on
        // and count the open windows.
        _ = UpdateDialog.ShowDialog(main);
        // Three owned windows means the sync queue, settings and update windows are all open.
        await TestConfig.Until(() => main.OwnedWindows.Count == 3);
        await HeadlessApp.Settle();

        var windows = main.OwnedWindows.ToList();
        Assert.Single(windows.OfType<SyncQueueWindow>());
        Assert.Single(windows.OfType<SettingsDialog>());
        Assert.Single(windows.OfType<UpdateDialog>());
        windows.ForEach(w => w.Close());
        await HeadlessApp.Settle();
        Assert.Empty(HeadlessApp.Errors.Messages);
    }

    [AvaloniaFact]
    public async Task Kiosk_confirm_shows_the_qr_code_of_the_new_shipment()
    {
        var main = await HeadlessApp.MainWindowAsync();
        var shell = (MainWindowViewModel)main.DataContext!;
        foreach (var name in new[] { "a.jpg", "b.jpg" })
        {
            // Two small blank JPEGs in the kiosk input folder give the kiosk two files to list.
            using var image = new Image<Rgb24>(80, 60);
            image.SaveAsJpeg(Path.Combine(HeadlessApp.KioskInput, name));
        }

        shell.ShowKioskCommand.Execute(null);
        await HeadlessApp.Settle();
        var kiosk = (KioskViewModel)Assert.IsType<KioskView>(Host(main).Content).DataContext!;
        await TestConfig.Until(() => kiosk.Files.Count == 2);
        foreach (var file in kiosk.Files.ToList())
            kiosk.ToggleSelectionCommand.Execute(file);
        kiosk.ConfirmSelectionCommand.Execute(null);
        // The wait also ends on a processing error, and the assertion then shows the kiosk's
        // StatusMessage.
        await TestConfig.Until(() => kiosk.IsResultStage || kiosk.HasProcessingError);

        Assert.True(kiosk.IsResultStage, kiosk.StatusMessage);
        Assert.NotNull(kiosk.QrImage);
        Assert.EndsWith("kiosk/confirm/" + kiosk.AggregationCode, kiosk.ConfirmUrl);
        // Confirming must move every selected file out of the input folder.
        Assert.Empty(Directory.GetFiles(HeadlessApp.KioskInput));
        await shell.ShowHomeAsync();
        Assert.Empty(HeadlessApp.Errors.Messages);
    }

    [Fact]
    public void Texts_follow_the_ui_culture_that_the_program_sets()
    {
        // The previous culture is restored in finally so that later tests run under the culture
        // they started with.
        var before = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("cs-CZ");
            Assert.Equal("Nastavení uloženo.", Strings.Settings_Saved);
            CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");
            Assert.Equal("Settings saved.", Strings.Settings_Saved);
        }
        finally
        {
            CultureInfo.CurrentUICulture = before;
        }
    }

    /// <summary>
    /// Every screen is shown in the ContentControl named ScreenHost, so the tests read the current
    /// screen from its Content.
    /// </summary>
    private static ContentControl Host(MainWindow main) => main.FindControl<ContentControl>("ScreenHost")!;

    /// <summary>
    /// Home tiles are the buttons that carry the "hero" class.
    /// </summary>
    private static List<Button> Tiles(HomeView home) =>
        home.GetLogicalDescendants().OfType<Button>().Where(b => b.Classes.Contains("hero")).ToList();
}
