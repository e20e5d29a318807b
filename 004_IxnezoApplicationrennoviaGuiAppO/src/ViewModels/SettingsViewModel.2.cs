using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

/// <summary>
/// An entry representing one supported UI culture. Empty
/// <see cref="Tag"/> means "follow OS" — the Settings window renders
/// the display labels and binds selection via <c>SelectedCultureItem</c>.
/// </summary>
public class UiCultureOption
{
    public UiCultureOption(string tag, string display)
    {
        Tag = tag;
        Display = display;
    }

    public string Tag { get; }
    public string Display { get; }
}

/// <summary>
/// Bound to the modal Settings window. Backed by
/// <see cref="OrderPrintToolOption"/> — saving writes the settings file
/// and reloads the settings instance.
/// </summary>
public class SettingsViewModel : BaseViewModel
{
    private readonly OrderPrintToolOption _option;

    public SettingsViewModel(OrderPrintToolOption option)
    {
        _option = option ?? throw new ArgumentNullException(nameof(option));
        LoadFromOption();

        SaveCommand = new AsyncRelayCommand(SaveAsync, () => !IsSaving);
        ResetCommand = new RelayCommand(() =>
        {
            LoadFromOption();
            // Reset reloads from the in-memory settings, not the file, so unsaved edits are
            // dropped and the last save or load is shown again.
            StatusMessage = Strings.Settings_Reverted;
        });

        BrowseOutputRootCommand = new AsyncRelayCommand(BrowseOutputRootAsync);
        AddRawSearchRootCommand = new AsyncRelayCommand(AddRawSearchRootAsync);
        ClearDatabaseCommand = new AsyncRelayCommand(ClearDatabaseAsync, () => !IsClearingDatabase);
    }

    public ICommand SaveCommand { get; }
    public ICommand ResetCommand { get; }
    public ICommand BrowseOutputRootCommand { get; }
    public ICommand AddRawSearchRootCommand { get; }
    public ICommand ClearDatabaseCommand { get; }

    // ---------- ShopSync ----------

    private bool _shopEnabled;
    public bool ShopEnabled { get => _shopEnabled; set => SetProperty(ref _shopEnabled, value); }

    private string _shopBaseUrl = string.Empty;
    public string ShopBaseUrl { get => _shopBaseUrl; set => SetProperty(ref _shopBaseUrl, value); }

    private string _shopApiKey = string.Empty;
    public string ShopApiKey { get => _shopApiKey; set => SetProperty(ref _shopApiKey, value); }

    private int _shopTimeoutSeconds;
    public int ShopTimeoutSeconds { get => _shopTimeoutSeconds; set => SetProperty(ref _shopTimeoutSeconds, value); }

    // ---------- Print ----------

    private string _outputRootPath = string.Empty;
    public string OutputRootPath { get => _outputRootPath; set => SetProperty(ref _outputRootPath, value); }

    private string _rawSearchRootsText = string.Empty;
    public string RawSearchRootsText { get => _rawSearchRootsText; set => SetProperty(ref _rawSearchRootsText, value); }

    private string _rawExtensionsText = string.Empty;
    public string RawExtensionsText { get => _rawExtensionsText; set => SetProperty(ref _rawExtensionsText, value); }

    private int _autoRefreshIntervalMinutes;
    public int AutoRefreshIntervalMinutes { get => _autoRefreshIntervalMinutes; set => SetProperty(ref _autoRefreshIntervalMinutes, value); }

    private int _statusSyncIntervalMinutes;
    public int StatusSyncIntervalMinutes { get => _statusSyncIntervalMinutes; set => SetProperty(ref _statusSyncIntervalMinutes, value); }

    private string _digitalPhotoCategoryNamesText = string.Empty;
    public string DigitalPhotoCategoryNamesText { get => _digitalPhotoCategoryNamesText; set => SetProperty(ref _digitalPhotoCategoryNamesText, value); }

    private string _digitalDataFormatNamesText = string.Empty;
    public string DigitalDataFormatNamesText { get => _digitalDataFormatNamesText; set => SetProperty(ref _digitalDataFormatNamesText, value); }

    private string _labelTemplate = string.Empty;
    public string LabelTemplate { get => _labelTemplate; set => SetProperty(ref _labelTemplate, value); }

    private int _labelColumnsPerPage;
    public int LabelColumnsPerPage { get => _labelColumnsPerPage; set => SetProperty(ref _labelColumnsPerPage, value); }

    private int _labelRowsPerPage;
    public int LabelRowsPerPage { get => _labelRowsPerPage; set => SetProperty(ref _labelRowsPerPage, value); }

    private int _labelWidthPt;
    public int LabelWidthPt { get => _labelWidthPt; set => SetProperty(ref _labelWidthPt, value); }

    private int _labelHeightPt;
    public int LabelHeightPt { get => _labelHeightPt; set => SetProperty(ref _labelHeightPt, value); }

    // ---------- Update ----------

    private bool _updateEnabled;
    public bool UpdateEnabled { get => _updateEnabled; set => SetProperty(ref _updateEnabled, value); }

    private string _updateManifestUrl = string.Empty;
    public string UpdateManifestUrl { get => _updateManifestUrl; set => SetProperty(ref _updateManifestUrl, value); }

    private bool _updateCheckOnStartup;
    public bool UpdateCheckOnStartup { get => _updateCheckOnStartup; set => SetProperty(ref _updateCheckOnStartup, value); }

    private int _updateCheckIntervalHours;
    public int UpdateCheckIntervalHours { get => _updateCheckIntervalHours; set => SetProperty(ref _updateCheckIntervalHours, value); }

    private bool _updateAutoDownload;
    public bool UpdateAutoDownload { get => _updateAutoDownload; set => SetProperty(ref _updateAutoDownload, value); }

    private int _updateHttpTimeoutSeconds;
    public int UpdateHttpTimeoutSeconds { get => _updateHttpTimeoutSeconds; set => SetProperty(ref _updateHttpTimeoutSeconds, value); }

    // ---------- UI ----------

    /// <summary>
    /// ComboBox source: index 0 is the "follow OS" sentinel
    /// (empty <see cref="UiCultureOption.Tag"/>) and the rest are concrete
    /// cultures.
    /// </summary>
    public IReadOnlyList<UiCultureOption> AvailableCultures { get; } = new[]
    {
        new UiCultureOption(string.Empty, Strings.Settings_Ui_FollowOs),
        new UiCultureOption("en-US", "English (en-US)"),
        new UiCultureOption("cs-CZ", "Čeština (cs-CZ)"),
    };

    private string _uiCulture = string.Empty;
    public string UICulture
    {
        get => _uiCulture;
        set
        {
            // A null value is stored as an empty string, which is the "follow OS" tag, so the
            // ComboBox never loses its selection because of null.
            if (SetProperty(ref _uiCulture, value ?? string.Empty))
            {
                OnPropertyChanged(nameof(SelectedCultureItem));
            }
        }
    }

    /// <summary>
    /// Drives the ComboBox; maps to the matching <see cref="UiCultureOption"/>
    /// in <see cref="AvailableCultures"/>.
    /// </summary>
    public UiCultureOption? SelectedCultureItem
    {
        // A saved culture that is not in AvailableCultures gives null here, and the ComboBox shows
        // nothing selected while UICulture keeps the unknown tag.
        get => AvailableCultures.FirstOrDefault(c => c.Tag == _uiCulture);
        // A null value from the ComboBox, such as while the list is rebinding, is ignored so the
        // stored culture is not wiped.
        set { if (value is not null) UICulture = value.Tag; }
    }

    // ---------- Status ----------

    private string _statusMessage = string.Empty;
    public string StatusMessage
    {
        get => _statusMessage;
        private set => SetProperty(ref _statusMessage, value);
    }

    private bool _isSaving;
    public bool IsSaving
    {
        get => _isSaving;
        private set
        {
            // The command's CanExecute reads IsSaving, so it has to be told to re-query or the
            // button stays disabled or enabled with the wrong state.
            if (SetProperty(ref _isSaving, value) && SaveCommand is AsyncRelayCommand rc)
                rc.RaiseCanExecuteChanged();
        }
    }

    private bool _isClearingDatabase;
    public bool IsClearingDatabase
    {
        get => _isClearingDatabase;
        private set
        {
            if (SetProperty(ref _isClearingDatabase, value) && ClearDatabaseCommand is AsyncRelayCommand rc)
                rc.RaiseCanExecuteChanged();
        }
    }

    // ---------- Clear database armed pattern ----------

    private bool _isClearConfirmArmed;
    public bool IsClearConfirmArmed
    {
        get => _isClearConfirmArmed;
        private set
        {
            if (SetProperty(ref _isClearConfirmArmed, value))
                OnPropertyChanged(nameof(ClearButtonLabel));
        }
    }

    /// <summary>
    /// Localised button caption — flips between
    /// <see cref="Strings.Settings_Ui_ClearDatabase"/> and
    /// <see cref="Strings.Settings_Ui_ClearDatabase_Confirm"/> based on
    /// <see cref="IsClearConfirmArmed"/>.
    /// </summary>
    public string ClearButtonLabel => IsClearConfirmArmed
        ? Strings.Settings_Ui_ClearDatabase_Confirm
        : Strings.Settings_Ui_ClearDatabase;

    /// <summary>Absolute path of the file the Settings dialog persists to.</summary>
    public string SettingsFilePath => OrderPrintToolOption.SettingsFilePath;

    // ---------- Internal ----------

    private void LoadFromOption()
    {
        var s = _option.Settings;

        ShopEnabled = s.ShopSync?.Enabled ?? false;
        ShopBaseUrl = s.ShopSync?.BaseUrl ?? string.Empty;
        ShopApiKey = s.ShopSync?.ApiKey ?? string.Empty;
        // These fallbacks apply only when a whole section is missing. They decide what the dialog
        // shows and, once saved, what is written.
        ShopTimeoutSeconds = s.ShopSync?.TimeoutSeconds ?? 30;

        OutputRootPath = s.Print?.OutputRootPath ?? string.Empty;
        // Lists are shown one entry per line, except extensions, which use comma separation to
        // match SplitCommas on save.
        RawSearchRootsText = string.Join(Environment.NewLine, s.Print?.RawSearchRoots ?? new List<string>());
        RawExtensionsText = string.Join(", ", s.Print?.RawExtensions ?? new List<string>());
        AutoRefreshIntervalMinutes = s.Print?.AutoRefreshIntervalMinutes ?? 0;
        StatusSyncIntervalMinutes = s.Print?.StatusSyncIntervalMinutes ?? 5;
        DigitalPhotoCategoryNamesText = string.Join(Environment.NewLine, s.Print?.DigitalPhotoCategoryNames ?? new List<string>());
        DigitalDataFormatNamesText = string.Join(Environment.NewLine, s.Print?.DigitalDataFormatNames ?? new List<string>());

        LabelTemplate = s.Print?.LabelTemplate ?? string.Empty;
        LabelColumnsPerPage = s.Print?.LabelColumnsPerPage ?? 3;
        LabelRowsPerPage = s.Print?.LabelRowsPerPage ?? 8;
        LabelWidthPt = s.Print?.LabelWidthPt ?? 200;
        LabelHeightPt = s.Print?.LabelHeightPt ?? 120;

        UpdateEnabled = s.Update?.Enabled ?? true;
        UpdateManifestUrl = s.Update?.ManifestUrl ?? string.Empty;
        UpdateCheckOnStartup = s.Update?.CheckOnStartup ?? true;
        UpdateCheckIntervalHours = s.Update?.CheckIntervalHours ?? 24;
        UpdateAutoDownload = s.Update?.AutoDownload ?? true;
        UpdateHttpTimeoutSeconds = s.Update?.HttpTimeoutSeconds ?? 60;

        UICulture = s.UICulture ?? string.Empty;
    }

    private async Task SaveAsync()
    {
        IsSaving = true;
        StatusMessage = string.Empty;
        try
        {
            // Copying into the settings object and writing the file run off the UI thread. The
            // view-model properties are only read here, so editing fields during a save can mix
            // old and new values.
            await Task.Run(() =>
            {
                var s = _option.Settings;

                // ShopSync, Print and Update are dereferenced without the null checks
                // LoadFromOption uses. A missing section throws, and the catch below turns that
                // into the save-failed message.
                s.ShopSync.Enabled = ShopEnabled;
                s.ShopSync.BaseUrl = (ShopBaseUrl ?? string.Empty).Trim();
                s.ShopSync.ApiKey = (ShopApiKey ?? string.Empty).Trim();
                // Timeouts are raised to at least 5 seconds, so an entry of 0 or a negative number
                // is saved as 5.
                s.ShopSync.TimeoutSeconds = Math.Max(5, ShopTimeoutSeconds);

                s.Print.OutputRootPath = (OutputRootPath ?? string.Empty).Trim();
                s.Print.RawSearchRoots = SplitLines(RawSearchRootsText);
                // Extensions come out lower case with a leading dot and no blanks. For example,
                // "JPG; .Png, ,tif" becomes ".jpg", ".png", ".tif". Duplicates are kept.
                s.Print.RawExtensions = SplitCommas(RawExtensionsText)
                    .Select(NormaliseExtension)
                    .Where(e => !string.IsNullOrWhiteSpace(e))
                    .ToList();
                // Intervals are only clamped to zero or more. A zero is saved as zero, and what
                // zero means is left to the code that reads these settings.
                s.Print.AutoRefreshIntervalMinutes = Math.Max(0, AutoRefreshIntervalMinutes);
                s.Print.StatusSyncIntervalMinutes = Math.Max(0, StatusSyncIntervalMinutes);
                s.Print.DigitalPhotoCategoryNames = SplitLines(DigitalPhotoCategoryNamesText);
                s.Print.DigitalDataFormatNames = SplitLines(DigitalDataFormatNamesText);
                s.Print.LabelTemplate = LabelTemplate ?? string.Empty;
                // A label page always has at least one column and one row, and each label is at
                // least 40 pt on each side. For example, 0 columns by 8 rows with a 10 pt width is
                // saved as 1 column, 8 rows, 40 pt.
                s.Print.LabelColumnsPerPage = Math.Max(1, LabelColumnsPerPage);
                s.Print.LabelRowsPerPage = Math.Max(1, LabelRowsPerPage);
                s.Print.LabelWidthPt = Math.Max(40, LabelWidthPt);
                s.Print.LabelHeightPt = Math.Max(40, LabelHeightPt);

                s.Update.Enabled = UpdateEnabled;
                s.Update.ManifestUrl = (UpdateManifestUrl ?? string.Empty).Trim();
                s.Update.CheckOnStartup = UpdateCheckOnStartup;
                s.Update.CheckIntervalHours = Math.Max(0, UpdateCheckIntervalHours);
                s.Update.AutoDownload = UpdateAutoDownload;
                s.Update.HttpTimeoutSeconds = Math.Max(5, UpdateHttpTimeoutSeconds);

                s.UICulture = (UICulture ?? string.Empty).Trim();

                // Order matters: write first, then reload so _option.Settings holds what was
                // written, then create the folders the reloaded paths name.
                _option.SaveToFile();
                _option.ReloadFromFile();
                _option.EnsureDirectoriesExist();
            });

            StatusMessage = Strings.Settings_Saved;
        }
        catch (Exception ex)
        {
            StatusMessage = string.Format(Strings.Settings_SaveFailed_Format, ex.Message);
        }
        finally
        {
            // Always cleared, even on failure, so Save becomes clickable again.
            IsSaving = false;
        }
    }

    private async Task BrowseOutputRootAsync()
    {
        var owner = GetOwner();
        // Without a main window or storage provider, the picker is silently skipped.
        if (owner?.StorageProvider is not { } sp) return;

        var picked = await sp.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            Title = Strings.Settings_Print_OutputRoot,
            AllowMultiple = false,
        }).ConfigureAwait(true);

        if (picked is not { Count: > 0 }) return;
        var path = picked[0].TryGetLocalPath();
        // A picked folder with no local path, such as a non-file storage item, leaves the current
        // value unchanged.
        if (!string.IsNullOrWhiteSpace(path)) OutputRootPath = path;
    }

    private async Task AddRawSearchRootAsync()
    {
        var owner = GetOwner();
        if (owner?.StorageProvider is not { } sp) return;

        var picked = await sp.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            Title = Strings.Settings_Print_RawSearchRoots,
            AllowMultiple = true,
        }).ConfigureAwait(true);

        if (picked is not { Count: > 0 }) return;
        // New folders are appended after the existing lines. An exact, case-sensitive match
        // already in the list is not added twice.
        var existing = SplitLines(RawSearchRootsText);
        foreach (var folder in picked)
        {
            var path = folder.TryGetLocalPath();
            if (string.IsNullOrWhiteSpace(path)) continue;
            if (!existing.Contains(path)) existing.Add(path);
        }
        RawSearchRootsText = string.Join(Environment.NewLine, existing);
    }

    /// <summary>
    /// Splitting on both CR and LF with empty entries removed handles \r\n, \n and blank lines
    /// alike, and each remaining line is trimmed.
    /// </summary>
    private static List<string> SplitLines(string? text) =>
        string.IsNullOrWhiteSpace(text)
            ? new List<string>()
            : text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                  .Select(l => l.Trim())
                  .Where(l => l.Length > 0)
                  .ToList();

    private static List<string> SplitCommas(string? text) =>
        string.IsNullOrWhiteSpace(text)
            ? new List<string>()
            : text.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                  .Select(l => l.Trim())
                  .Where(l => l.Length > 0)
                  .ToList();

    private static string NormaliseExtension(string ext)
    {
        // A blank entry becomes empty, and the caller filters it out.
        if (string.IsNullOrWhiteSpace(ext)) return string.Empty;
        return ext.StartsWith('.') ? ext.ToLowerInvariant() : "." + ext.ToLowerInvariant();
    }

    private static Window? GetOwner() =>
        Avalonia.Application.Current?.ApplicationLifetime
            is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime d
            ? d.MainWindow
            : null;

    /// <summary>
    /// Two-step armed wipe: first click only arms the second confirmation
    /// and surfaces the localised hint message; a second click within 10
    /// seconds actually wipes the local database. The arming auto-resets
    /// after 10 seconds if the user walks away.
    /// </summary>
    private async Task ClearDatabaseAsync()
    {
        if (!IsClearConfirmArmed)
        {
            IsClearConfirmArmed = true;
            StatusMessage = Strings.Settings_Ui_ClearDatabase_Hint;
            // Fire-and-forget timer that disarms after 10 seconds. It is not cancelled, so a timer
            // started by an earlier arming can fire early on a later one. Arm at 0 s, wipe at 3 s,
            // re-arm at 8 s, and the first timer disarms at 10 s, two seconds after the re-arm.
            _ = Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(10));
                // The check and reset run on the UI thread because these properties raise change
                // notifications the bound controls react to.
                await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                {
                    // If a wipe is already running, the flag and the "running" message are left
                    // alone so the timer does not blank the progress text.
                    if (IsClearConfirmArmed && !IsClearingDatabase)
                    {
                        IsClearConfirmArmed = false;
                        StatusMessage = string.Empty;
                    }
                });
            });
            return;
        }

        // IsClearingDatabase is set before disarming so the command's CanExecute turns false at
        // once and a third click cannot start a second wipe while this one runs.
        IsClearingDatabase = true;
        IsClearConfirmArmed = false;
        StatusMessage = Strings.Settings_Ui_ClearDatabase_Running;

        try
        {
            await Task.Run(WipeAllTables);
            StatusMessage = Strings.Settings_Ui_ClearDatabase_Done;

            // Refresh the toolbar badge so the operator does not see stale
            // sync state. GetService<T>() lives on the static App helper.
            var main = App.GetService<MainWindowViewModel>();
            // The toolbar badge is refreshed only when a main view model is registered. If it is
            // not, the wipe still reports success.
            if (main is not null)
            {
                // RefreshSyncBadge is marshalled to the UI thread, since the await on Task.Run may
                // not resume there.
                await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(main.RefreshSyncBadge);
            }
        }
        catch (Exception ex)
        {
            StatusMessage = string.Format(Strings.Settings_Ui_ClearDatabase_Failed_Format, ex.Message);
        }
        finally
        {
            IsClearingDatabase = false;
        }
    }

    /// <summary>
    /// Deletes the rows of every locally-cached table via raw SQL
    /// (ExecuteSqlRaw). The database context is resolved from a dedicated
    /// <see cref="IServiceScope"/>, since it is a scoped service.
    /// Each DELETE runs on its own; a failed statement does not stop the
    /// rest, its error is thrown once all have run, and the operator can
    /// click Clear again.
    /// </summary>
    private static void WipeAllTables()
    {
        var rootProvider = App.Services;
        // With no service provider the method returns without deleting anything, and the caller
        // still shows the "done" message.
        if (rootProvider is null) return;

        // The context is resolved from a new scope so it is disposed with the scope when this
        // method returns, on the worker thread Task.Run gives it.
        using var scope = rootProvider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<RennoViaDbContext>();

        // Runs in this order, so rows that point at other tables (queue rows, order items, job
        // media) go before the tables they point to. A DELETE on a parent whose children still
        // exist may be refused by the database, and that table would then stay full, with the
        // error thrown after the remaining statements have run.
        var statements = new[]
        {
            "DELETE FROM PrintStatusWriteQueueRows",
            "DELETE FROM OrderItems",
            "DELETE FROM Orders",
            "DELETE FROM PrintJobMedias",
            "DELETE FROM PrintJobs",
            "DELETE FROM PrintingProfiles",
            "DELETE FROM ProductTrees",
            "DELETE FROM ProductCategoryProperties",
            "DELETE FROM MandatoryProducts",
            "DELETE FROM Products",
            "DELETE FROM ProductCategories",
            "DELETE FROM GlobalProperties",
            "DELETE FROM Media",
            "DELETE FROM MediaCategories",
            "DELETE FROM ShopSyncCursors",
            "DELETE FROM SyncSessions",
            "DELETE FROM SyncStates",
            "DELETE FROM MigrationMarkers",
        };

        // Each statement runs on its own with no transaction around them, so a failure part way
        // leaves some tables cleared and others untouched. Clicking Clear again repeats every
        // DELETE, and tables already empty are unaffected.
        var failures = new List<Exception>();
        foreach (var sql in statements)
        {
            try
            {
                db.Database.ExecuteSqlRaw(sql);
            }
            catch (Exception ex)
            {
                // A single failure (e.g. table missing) does not stop the
                // remaining tables being cleared; it is thrown after the loop.
                failures.Add(ex);
            }
        }

        if (failures.Count > 0)
            throw new AggregateException(failures);
    }
}
