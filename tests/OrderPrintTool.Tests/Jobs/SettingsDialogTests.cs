/*
 * Drives SettingsViewModel inside the headless running program, so each test first waits for the
 * main window and then resolves services through App. The first test checks that fields start from
 * OrderPrintToolOption, that Reset drops edits, that Save writes the settings file and updates
 * IPrintToolOptions, and that Program's startup step picks up the saved culture. The second test
 * checks that the database wipe needs two commands and that it empties the write queue, the kiosk
 * shipments and the sync badge.
 */
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Avalonia.Headless.XUnit;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using OrderPrintTool.Tests.Support;
using Xunit;
using App = Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.App;

namespace OrderPrintTool.Tests.Jobs;

/// <summary>
/// The settings dialog's view model inside the program as it runs headless (see <see cref="HeadlessApp"/>):
/// its settings file, database and services.
/// </summary>
public sealed class SettingsDialogTests
{
    [AvaloniaFact]
    public async Task FieldsLoadRevertRestoresAndSaveWritesFileThatTheProgramUses()
    {
        // Waits for the headless program's main window before any service is taken from App.
        await HeadlessApp.MainWindowAsync();
        var option = App.GetRequiredService<OrderPrintToolOption>();
        var vm = App.GetRequiredService<SettingsViewModel>();
        Assert.Equal(option.Settings.ShopSync.BaseUrl, vm.ShopBaseUrl);
        // The kiosk watch folder and photo count come from the settings HeadlessApp wrote: its
        // KioskInput folder and 2 photos.
        Assert.Equal((HeadlessApp.KioskInput, 2), (vm.KioskInputWatchFolder, vm.KioskPhotoCount));

        vm.ShopApiKey = "edited";
        // Reset takes the values from the live option again, so ShopApiKey goes back to the saved
        // key and the edit is dropped.
        vm.ResetCommand.Execute(null);
        Assert.Equal(option.Settings.ShopSync.ApiKey, vm.ShopApiKey);

        // A real folder under HeadlessApp's config directory serves as the raw search root, and it
        // is the one value later expected in IPrintToolOptions.
        var raws = Directory.CreateDirectory(Path.Combine(HeadlessApp.ConfigDir, "raws")).FullName;
        vm.RawSearchRootsText = raws;
        vm.StatusSyncIntervalMinutes = 7;
        vm.KioskMediaAttachmentCategory = "Kiosk";
        vm.SelectedCultureItem = vm.AvailableCultures.Single(c => c.Tag == "cs-CZ");
        vm.SaveCommand.Execute(null);
        // Save runs asynchronously, so IsSaving is polled until it clears before the file and the
        // options are read.
        await TestConfig.Until(() => !vm.IsSaving);

        Assert.Equal(Strings.Settings_Saved, vm.StatusMessage);
        // The file is read back under camelCase names, print.statusSyncIntervalMinutes, and must
        // hold the 7 set above.
        using (var doc = JsonDocument.Parse(File.ReadAllText(SettingsManager.SettingsFilePath)))
            Assert.Equal(7, doc.RootElement.GetProperty("print").GetProperty("statusSyncIntervalMinutes").GetInt32());
        // Saving also updates the live IPrintToolOptions, which must now list only the new folder.
        Assert.Equal(new[] { raws }, App.GetRequiredService<IPrintToolOptions>().RawSearchRoots);

        // The language applies at the next start: Program reads the saved choice before Avalonia starts.
        var (ui, culture) = (CultureInfo.DefaultThreadCurrentUICulture, CultureInfo.DefaultThreadCurrentCulture);
        // Both the process-wide default cultures and the current thread's cultures are saved,
        // because ApplyUICulture may change either one and the finally block must restore them for
        // later tests.
        var (threadUi, threadCulture) = (CultureInfo.CurrentUICulture, CultureInfo.CurrentCulture);
        try
        {
            // Program and its ApplyUICulture method are not public, so they are reached by
            // reflection. The method is static and takes no arguments, hence the two nulls.
            typeof(App).Assembly.GetType("Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Program")!
                .GetMethod("ApplyUICulture", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
            Assert.Equal("cs-CZ", CultureInfo.CurrentUICulture.Name);
        }
        finally
        {
            (CultureInfo.DefaultThreadCurrentUICulture, CultureInfo.DefaultThreadCurrentCulture) = (ui, culture);
            (CultureInfo.CurrentUICulture, CultureInfo.CurrentCulture) = (threadUi, threadCulture);
        }
    }

    [AvaloniaFact]
    public async Task ClearDatabaseTakesTwoClicksAndEmptiesTheTables()
    {
        await HeadlessApp.MainWindowAsync();
        // Queues one write so there is something to wipe and the badge count is above zero.
        App.GetRequiredService<IPrintStatusSyncService>().Enqueue(1, 1001, 5101, PrintStatusEnum.InPrint, "Stage");
        var shell = App.GetRequiredService<MainWindowViewModel>();
        shell.RefreshSyncBadge();
        Assert.NotEqual(0, shell.SyncBadgeCount);
        var vm = App.GetRequiredService<SettingsViewModel>();

        // The first execute only arms the confirmation; the wipe runs on the second.
        vm.ClearDatabaseCommand.Execute(null);
        Assert.True(vm.IsClearConfirmArmed);
        vm.ClearDatabaseCommand.Execute(null);
        // The wipe ends with the badge refresh it queues on the UI thread.
        await TestConfig.Until(() => !vm.IsClearingDatabase);
        Assert.Equal(Strings.Settings_Ui_ClearDatabase_Done, vm.StatusMessage);

        using var scope = App.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<RennoViaDbContext>();
        Assert.Empty(db.PrintStatusWriteQueueRows);
        Assert.Empty(db.KioskShipments);
        // The badge must read zero after the wipe, because the refresh the wipe queued has run.
        Assert.Equal(0, shell.SyncBadgeCount);
    }
}
