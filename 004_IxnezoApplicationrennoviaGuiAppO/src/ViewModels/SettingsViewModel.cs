/*
 * Holds an editable copy of every tool setting for the settings screen and writes it back to the
 * shared option object on save. The constructor copies values from the option's settings into flat
 * bindable properties through LoadFromOption and wires the commands. Reset reruns that same copy.
 * Save validates the kiosk block on the UI thread, then on a worker thread clamps, trims and
 * splits the values into the settings, writes the file, reloads it and ensures the directories
 * exist. Folder pickers fill path properties from the main window's storage provider. Clearing the
 * database takes two clicks and deletes the rows of a fixed list of tables through a scoped
 * DbContext.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Helpers;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;
using Avalonia.Platform.Storage;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

public class SettingsViewModel : BaseViewModel
{
    /// <summary>
    /// Shared option object whose Settings graph is read by LoadFromOption and overwritten in place
    /// by SaveAsync; it is never replaced after construction.
    /// </summary>
    private readonly OrderPrintToolOption _option;

    /// <summary>
    /// Backing fields mirror the settings one to one; list-valued settings are kept as editable
    /// text and are only turned back into lists on save.
    /// </summary>
    private bool _shopEnabled;
    private string _shopBaseUrl = string.Empty;
    private string _shopApiKey = string.Empty;
    private int _shopTimeoutSeconds;

    private string _outputRootPath = string.Empty;
    private string _rawSearchRootsText = string.Empty;
    private string _rawExtensionsText = string.Empty;
    private int _autoRefreshIntervalMinutes;
    private int _statusSyncIntervalMinutes;
    private string _digitalPhotoCategoryNamesText = string.Empty;
    private string _digitalDataFormatNamesText = string.Empty;

    private string _labelTemplate = string.Empty;
    private int _labelColumnsPerPage;
    private int _labelRowsPerPage;
    private int _labelWidthPt;
    private int _labelHeightPt;

    private string _kioskInputWatchFolder = string.Empty;
    private string _kioskArchiveRoot = string.Empty;
    private string _kioskScannerOutputFolder = string.Empty;
    private int _kioskPhotoCount;
    private int _kioskThumbnailSize;
    private string _kioskInputExtensionsText = string.Empty;
    private string _kioskMediaAttachmentCategory = string.Empty;
    private string _kioskConfirmBaseUrl = string.Empty;
    private int _kioskPollIntervalSeconds;
    private int _kioskMaxCopiesPerPhoto;
    private int _kioskMaxDrainAttempts;
    private int _kioskMaxReserveAttempts;
    private int _kioskArchiveRetentionDays;
    private int _kioskInFlightGraceSeconds;
    private int _kioskAwaitingTtlHours;

    private bool _updateEnabled;
    private string _updateManifestUrl = string.Empty;
    private bool _updateCheckOnStartup;
    private int _updateCheckIntervalHours;
    private bool _updateAutoDownload;
    private int _updateHttpTimeoutSeconds;

    private string _uiCulture = string.Empty;
    private string _statusMessage = string.Empty;
    /// <summary>
    /// IsSaving and IsClearingDatabase gate their commands' CanExecute, so a second click cannot
    /// start a parallel save or wipe.
    /// </summary>
    private bool _isSaving;
    private bool _isClearingDatabase;
    /// <summary>
    /// True between the first and second click of the clear button; it reverts to false after ten
    /// seconds if no second click comes.
    /// </summary>
    private bool _isClearConfirmArmed;

    /// <summary>
    /// The first entry's empty tag means follow the operating system; its label is read from the
    /// localized resources when the view model is created.
    /// </summary>
    public IReadOnlyList<UiCultureOption> AvailableCultures { get; } = new[]
    {
        new UiCultureOption("", Strings.Settings_Ui_FollowOs),
        new UiCultureOption("en-US", "English (en-US)"),
        new UiCultureOption("cs-CZ", "Čeština (cs-CZ)"),
    };

    public SettingsViewModel(OrderPrintToolOption option)
    {
        // Everything below reads _option.Settings, so a null option is rejected here rather than
        // failing later in LoadFromOption.
        _option = option ?? throw new ArgumentNullException(nameof(option));
        // Runs before the commands exist; the IsSaving and IsClearingDatabase setters cast through
        // 'as' and '?.', so they would not throw on a null command at this point.
        LoadFromOption();

        // The predicate only updates when the IsSaving setter raises CanExecuteChanged.
        SaveCommand = new AsyncRelayCommand(SaveAsync, () => !IsSaving);
        // Revert re-reads the values held in memory by the option object, not the file; edits that
        // were never saved are discarded.
        ResetCommand = new RelayCommand(() =>
        {
            LoadFromOption();
            StatusMessage = Strings.Settings_Reverted;
        });
        BrowseOutputRootCommand = new AsyncRelayCommand(BrowseOutputRootAsync);
        AddRawSearchRootCommand = new AsyncRelayCommand(AddRawSearchRootAsync);
        ClearDatabaseCommand = new AsyncRelayCommand(ClearDatabaseAsync, () => !IsClearingDatabase);
        // The three kiosk folder commands share one picker routine and differ only by dialog title
        // and the property the chosen path goes to.
        BrowseKioskInputFolderCommand = new AsyncRelayCommand(() => BrowseFolderAsync(Strings.Settings_Kiosk_InputWatchFolder, p => KioskInputWatchFolder = p));
        BrowseKioskArchiveRootCommand = new AsyncRelayCommand(() => BrowseFolderAsync(Strings.Settings_Kiosk_ArchiveRoot, p => KioskArchiveRoot = p));
        BrowseKioskScannerFolderCommand = new AsyncRelayCommand(() => BrowseFolderAsync(Strings.Settings_Kiosk_ScannerOutputFolder, p => KioskScannerOutputFolder = p));
    }

    public ICommand SaveCommand { get; }
    public ICommand ResetCommand { get; }
    public ICommand BrowseOutputRootCommand { get; }
    public ICommand AddRawSearchRootCommand { get; }
    public ICommand ClearDatabaseCommand { get; }
    public ICommand BrowseKioskInputFolderCommand { get; }
    public ICommand BrowseKioskArchiveRootCommand { get; }
    public ICommand BrowseKioskScannerFolderCommand { get; }

    public bool ShopEnabled { get => _shopEnabled; set => SetProperty(ref _shopEnabled, value); }
    public string ShopBaseUrl { get => _shopBaseUrl; set => SetProperty(ref _shopBaseUrl, value); }
    public string ShopApiKey { get => _shopApiKey; set => SetProperty(ref _shopApiKey, value); }
    public int ShopTimeoutSeconds { get => _shopTimeoutSeconds; set => SetProperty(ref _shopTimeoutSeconds, value); }

    public string OutputRootPath { get => _outputRootPath; set => SetProperty(ref _outputRootPath, value); }
    public string RawSearchRootsText { get => _rawSearchRootsText; set => SetProperty(ref _rawSearchRootsText, value); }
    public string RawExtensionsText { get => _rawExtensionsText; set => SetProperty(ref _rawExtensionsText, value); }
    public int AutoRefreshIntervalMinutes { get => _autoRefreshIntervalMinutes; set => SetProperty(ref _autoRefreshIntervalMinutes, value); }
    public int StatusSyncIntervalMinutes { get => _statusSyncIntervalMinutes; set => SetProperty(ref _statusSyncIntervalMinutes, value); }
    public string DigitalPhotoCategoryNamesText { get => _digitalPhotoCategoryNamesText; set => SetProperty(ref _digitalPhotoCategoryNamesText, value); }
    public string DigitalDataFormatNamesText { get => _digitalDataFormatNamesText; set => SetProperty(ref _digitalDataFormatNamesText, value); }

    public string LabelTemplate { get => _labelTemplate; set => SetProperty(ref _labelTemplate, value); }
    public int LabelColumnsPerPage { get => _labelColumnsPerPage; set => SetProperty(ref _labelColumnsPerPage, value); }
    public int LabelRowsPerPage { get => _labelRowsPerPage; set => SetProperty(ref _labelRowsPerPage, value); }
    public int LabelWidthPt { get => _labelWidthPt; set => SetProperty(ref _labelWidthPt, value); }
    public int LabelHeightPt { get => _labelHeightPt; set => SetProperty(ref _labelHeightPt, value); }

    public string KioskInputWatchFolder { get => _kioskInputWatchFolder; set => SetProperty(ref _kioskInputWatchFolder, value); }
    public string KioskArchiveRoot { get => _kioskArchiveRoot; set => SetProperty(ref _kioskArchiveRoot, value); }
    public string KioskScannerOutputFolder { get => _kioskScannerOutputFolder; set => SetProperty(ref _kioskScannerOutputFolder, value); }
    public int KioskPhotoCount { get => _kioskPhotoCount; set => SetProperty(ref _kioskPhotoCount, value); }
    public int KioskThumbnailSize { get => _kioskThumbnailSize; set => SetProperty(ref _kioskThumbnailSize, value); }
    public string KioskInputExtensionsText { get => _kioskInputExtensionsText; set => SetProperty(ref _kioskInputExtensionsText, value); }
    public string KioskMediaAttachmentCategory { get => _kioskMediaAttachmentCategory; set => SetProperty(ref _kioskMediaAttachmentCategory, value); }
    public string KioskConfirmBaseUrl { get => _kioskConfirmBaseUrl; set => SetProperty(ref _kioskConfirmBaseUrl, value); }
    public int KioskPollIntervalSeconds { get => _kioskPollIntervalSeconds; set => SetProperty(ref _kioskPollIntervalSeconds, value); }
    public int KioskMaxCopiesPerPhoto { get => _kioskMaxCopiesPerPhoto; set => SetProperty(ref _kioskMaxCopiesPerPhoto, value); }
    public int KioskMaxDrainAttempts { get => _kioskMaxDrainAttempts; set => SetProperty(ref _kioskMaxDrainAttempts, value); }
    public int KioskMaxReserveAttempts { get => _kioskMaxReserveAttempts; set => SetProperty(ref _kioskMaxReserveAttempts, value); }
    public int KioskArchiveRetentionDays { get => _kioskArchiveRetentionDays; set => SetProperty(ref _kioskArchiveRetentionDays, value); }
    public int KioskInFlightGraceSeconds { get => _kioskInFlightGraceSeconds; set => SetProperty(ref _kioskInFlightGraceSeconds, value); }
    public int KioskAwaitingTtlHours { get => _kioskAwaitingTtlHours; set => SetProperty(ref _kioskAwaitingTtlHours, value); }

    public bool UpdateEnabled { get => _updateEnabled; set => SetProperty(ref _updateEnabled, value); }
    public string UpdateManifestUrl { get => _updateManifestUrl; set => SetProperty(ref _updateManifestUrl, value); }
    public bool UpdateCheckOnStartup { get => _updateCheckOnStartup; set => SetProperty(ref _updateCheckOnStartup, value); }
    public int UpdateCheckIntervalHours { get => _updateCheckIntervalHours; set => SetProperty(ref _updateCheckIntervalHours, value); }
    public bool UpdateAutoDownload { get => _updateAutoDownload; set => SetProperty(ref _updateAutoDownload, value); }
    public int UpdateHttpTimeoutSeconds { get => _updateHttpTimeoutSeconds; set => SetProperty(ref _updateHttpTimeoutSeconds, value); }

    /// <summary>
    /// Permanent per-installation choice for the application UI language.
    /// Besides the two concrete cultures, an empty string is a valid
    /// "follow the operating system" sentinel.
    /// </summary>
    public string UICulture
    {
        get => _uiCulture;
        set
        {
            // A null value is stored as an empty string, so null and follow-OS are the same state;
            // the combo item is re-announced only when the stored value actually changed.
            if (SetProperty(ref _uiCulture, value ?? string.Empty))
            {
                OnPropertyChanged(nameof(SelectedCultureItem));
            }
        }
    }

    /// <summary>
    /// The UI language as the selected <see cref="UiCultureOption"/>, so the
    /// settings combo box shows the localized display name.
    /// </summary>
    public UiCultureOption? SelectedCultureItem
    {
        // Matching is exact on the tag; a culture string from the file that is not in
        // AvailableCultures, for example "de-DE", yields null and the combo box shows no
        // selection.
        get => AvailableCultures.FirstOrDefault(c => c.Tag == _uiCulture);
        set
        {
            // A null from the combo box, as when its items are rebound, is ignored so the stored
            // culture is not wiped.
            if (value != null)
            {
                UICulture = value.Tag;
            }
        }
    }

    /// <summary>
    /// Only this class writes the status text; it carries save, validation and database-clear
    /// feedback to the view.
    /// </summary>
    public string StatusMessage { get => _statusMessage; private set => SetProperty(ref _statusMessage, value); }

    public bool IsSaving
    {
        get => _isSaving;
        private set
        {
            if (SetProperty(ref _isSaving, value))
            {
                (SaveCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
            }
        }
    }

    public bool IsClearingDatabase
    {
        get => _isClearingDatabase;
        private set
        {
            if (SetProperty(ref _isClearingDatabase, value))
            {
                (ClearDatabaseCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
            }
        }
    }

    public bool IsClearConfirmArmed
    {
        get => _isClearConfirmArmed;
        private set
        {
            // ClearButtonLabel is computed, so its change must be raised here whenever the armed
            // state flips.
            if (SetProperty(ref _isClearConfirmArmed, value))
            {
                OnPropertyChanged(nameof(ClearButtonLabel));
            }
        }
    }

    public string ClearButtonLabel => IsClearConfirmArmed
        ? Strings.Settings_Ui_ClearDatabase_Confirm
        : Strings.Settings_Ui_ClearDatabase;

    /// <summary>
    /// Exposes the static path of the settings file that SaveAsync writes through the option
    /// object.
    /// </summary>
    public string SettingsFilePath => OrderPrintToolOption.SettingsFilePath;

    /// <summary>
    /// Copies the option's settings into the bindable properties, substituting defaults for missing
    /// sections and nulls; lists become newline- or comma-joined text that SaveAsync splits again.
    /// </summary>
    private void LoadFromOption()
    {
        OrderPrintToolSettings s = _option.Settings;

        // The '?.' and '??' pairs fall back only when a whole section is null; when ShopSync
        // exists its TimeoutSeconds is used as is, even if it is zero.
        ShopEnabled = s.ShopSync?.Enabled ?? false;
        ShopBaseUrl = s.ShopSync?.BaseUrl ?? string.Empty;
        ShopApiKey = s.ShopSync?.ApiKey ?? string.Empty;
        ShopTimeoutSeconds = s.ShopSync?.TimeoutSeconds ?? 30;

        OutputRootPath = s.Print?.OutputRootPath ?? string.Empty;
        // Search roots and the two name lists are one entry per line, for example ["C:\A","D:\B"]
        // becomes "C:\A" and "D:\B" on separate lines.
        RawSearchRootsText = string.Join(Environment.NewLine, s.Print?.RawSearchRoots ?? new List<string>());
        // Extensions are shown comma-separated; SplitCommas accepts both ',' and ';' when reading
        // them back.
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

        // A missing kiosk section is replaced by a freshly constructed KioskSettings, so the kiosk
        // numbers shown come from that type's own initial values.
        KioskSettings k = s.Kiosk ?? new KioskSettings();
        KioskInputWatchFolder = k.InputWatchFolder ?? string.Empty;
        KioskArchiveRoot = k.ArchiveRoot ?? string.Empty;
        KioskScannerOutputFolder = k.ScannerOutputFolder ?? string.Empty;
        KioskPhotoCount = k.PhotoCount;
        KioskThumbnailSize = k.ThumbnailSize;
        KioskInputExtensionsText = string.Join(", ", k.InputExtensions ?? new List<string>());
        KioskMediaAttachmentCategory = k.MediaAttachmentCategory ?? string.Empty;
        KioskConfirmBaseUrl = k.ConfirmBaseUrl ?? string.Empty;
        KioskPollIntervalSeconds = k.PollIntervalSeconds;
        KioskMaxCopiesPerPhoto = k.MaxCopiesPerPhoto;
        KioskMaxDrainAttempts = k.MaxDrainAttempts;
        KioskMaxReserveAttempts = k.MaxReserveAttempts;
        KioskArchiveRetentionDays = k.ArchiveRetentionDays;
        KioskInFlightGraceSeconds = k.InFlightGraceSeconds;
        KioskAwaitingTtlHours = k.AwaitingTtlHours;

        UpdateEnabled = s.Update?.Enabled ?? true;
        UpdateManifestUrl = s.Update?.ManifestUrl ?? string.Empty;
        UpdateCheckOnStartup = s.Update?.CheckOnStartup ?? true;
        UpdateCheckIntervalHours = s.Update?.CheckIntervalHours ?? 24;
        UpdateAutoDownload = s.Update?.AutoDownload ?? true;
        UpdateHttpTimeoutSeconds = s.Update?.HttpTimeoutSeconds ?? 60;

        // Assigning through the property also raises the change for SelectedCultureItem.
        UICulture = s.UICulture ?? string.Empty;
    }

    /// <summary>
    /// Saves in two phases: kiosk validation on the caller's thread, then copying, clamping and the
    /// file round trip on a worker thread; the status shows either the validation message, success
    /// or the exception text.
    /// </summary>
    private async Task SaveAsync()
    {
        // Setting IsSaving first disables the save command for the whole operation, including the
        // validation step.
        IsSaving = true;
        StatusMessage = string.Empty;
        // Validation runs before the try block, so its early return has to reset IsSaving itself;
        // the finally below only covers the worker phase.
        string? kioskValidation = ValidateKiosk();
        if (kioskValidation != null)
        {
            StatusMessage = kioskValidation;
            IsSaving = false;
            return;
        }

        try
        {
            // The property values are read on the worker thread while the user can still edit; the
            // settings object is mutated in place, not copied.
            await Task.Run(() =>
            {
                OrderPrintToolSettings s = _option.Settings;

                s.ShopSync.Enabled = ShopEnabled;
                s.ShopSync.BaseUrl = (ShopBaseUrl ?? string.Empty).Trim();
                s.ShopSync.ApiKey = (ShopApiKey ?? string.Empty).Trim();
                // Numbers are clamped to a floor rather than rejected, for example a timeout of 2
                // is saved as 5 while the field on screen still shows 2 until reset or reload.
                s.ShopSync.TimeoutSeconds = Math.Max(5, ShopTimeoutSeconds);

                s.Print.OutputRootPath = (OutputRootPath ?? string.Empty).Trim();
                s.Print.RawSearchRoots = SplitLines(RawSearchRootsText);
                // Each entry is passed through FileExtensionSet.Normalize and entries that come
                // back blank are dropped, for example "jpg; ,png" keeps only the two normalized
                // values.
                s.Print.RawExtensions = SplitCommas(RawExtensionsText)
                    .Select(FileExtensionSet.Normalize)
                    .Where(e => !string.IsNullOrWhiteSpace(e))
                    .ToList();
                // Zero is allowed for both intervals; these are the only print timings with a
                // floor of zero.
                s.Print.AutoRefreshIntervalMinutes = Math.Max(0, AutoRefreshIntervalMinutes);
                s.Print.StatusSyncIntervalMinutes = Math.Max(0, StatusSyncIntervalMinutes);
                s.Print.DigitalPhotoCategoryNames = SplitLines(DigitalPhotoCategoryNamesText);
                s.Print.DigitalDataFormatNames = SplitLines(DigitalDataFormatNamesText);

                s.Print.LabelTemplate = LabelTemplate ?? string.Empty;
                // At least one column and one row per page, and labels at least 40 by 40 points; a
                // width of 30 is saved as 40.
                s.Print.LabelColumnsPerPage = Math.Max(1, LabelColumnsPerPage);
                s.Print.LabelRowsPerPage = Math.Max(1, LabelRowsPerPage);
                s.Print.LabelWidthPt = Math.Max(40, LabelWidthPt);
                s.Print.LabelHeightPt = Math.Max(40, LabelHeightPt);

                // Kiosk paths are trimmed here, but ValidateKiosk checked the untrimmed values
                // with Directory.Exists.
                s.Kiosk.InputWatchFolder = (KioskInputWatchFolder ?? string.Empty).Trim();
                s.Kiosk.ArchiveRoot = (KioskArchiveRoot ?? string.Empty).Trim();
                s.Kiosk.ScannerOutputFolder = (KioskScannerOutputFolder ?? string.Empty).Trim();
                s.Kiosk.PhotoCount = Math.Max(1, KioskPhotoCount);
                s.Kiosk.ThumbnailSize = Math.Max(64, KioskThumbnailSize);
                s.Kiosk.InputExtensions = SplitCommas(KioskInputExtensionsText).Select(FileExtensionSet.Normalize).Where(e => !string.IsNullOrWhiteSpace(e)).ToList();
                s.Kiosk.MediaAttachmentCategory = (KioskMediaAttachmentCategory ?? string.Empty).Trim();
                s.Kiosk.ConfirmBaseUrl = (KioskConfirmBaseUrl ?? string.Empty).Trim();
                s.Kiosk.PollIntervalSeconds = Math.Max(0, KioskPollIntervalSeconds);
                s.Kiosk.MaxCopiesPerPhoto = Math.Max(1, KioskMaxCopiesPerPhoto);
                s.Kiosk.MaxDrainAttempts = Math.Max(1, KioskMaxDrainAttempts);
                s.Kiosk.MaxReserveAttempts = Math.Max(1, KioskMaxReserveAttempts);
                s.Kiosk.ArchiveRetentionDays = Math.Max(0, KioskArchiveRetentionDays);
                // The in-flight grace period cannot go below 30 seconds, whereas the poll interval
                // and archive retention may be zero.
                s.Kiosk.InFlightGraceSeconds = Math.Max(30, KioskInFlightGraceSeconds);
                s.Kiosk.AwaitingTtlHours = Math.Max(1, KioskAwaitingTtlHours);

                s.Update.Enabled = UpdateEnabled;
                s.Update.ManifestUrl = (UpdateManifestUrl ?? string.Empty).Trim();
                s.Update.CheckOnStartup = UpdateCheckOnStartup;
                s.Update.CheckIntervalHours = Math.Max(0, UpdateCheckIntervalHours);
                s.Update.AutoDownload = UpdateAutoDownload;
                s.Update.HttpTimeoutSeconds = Math.Max(5, UpdateHttpTimeoutSeconds);

                // An empty culture after trimming is stored as the follow-OS choice.
                s.UICulture = (UICulture ?? string.Empty).Trim();

                // Order matters: the file is written from the mutated settings, then read back
                // into the option, and only then are the directories created from the reloaded
                // values.
                _option.SaveToFile();
                _option.ReloadFromFile();
                _option.EnsureDirectoriesExist();
            });

            StatusMessage = Strings.Settings_Saved;
        }
        catch (Exception ex)
        {
            // Any exception from the worker phase, such as a null settings section or a file write
            // error, ends up here as a formatted status message; nothing is rolled back in memory.
            StatusMessage = string.Format(Strings.Settings_SaveFailed_Format, ex.Message);
        }
        finally
        {
            // Re-enables the save command whether the worker phase succeeded or threw.
            IsSaving = false;
        }
    }

    /// <summary>
    /// Returns null when the kiosk settings may be saved, otherwise the localized message for the
    /// first failing field.
    /// </summary>
    private string? ValidateKiosk()
    {
        // All five text fields blank means the kiosk is treated as unused and nothing is checked;
        // filling in any one of them makes every check below mandatory.
        if (string.IsNullOrWhiteSpace(KioskInputWatchFolder)
            && string.IsNullOrWhiteSpace(KioskArchiveRoot)
            && string.IsNullOrWhiteSpace(KioskScannerOutputFolder)
            && string.IsNullOrWhiteSpace(KioskMediaAttachmentCategory)
            && string.IsNullOrWhiteSpace(KioskConfirmBaseUrl))
        {
            return null;
        }
        // The watch folder must pass the validator and also exist on disk at save time; for
        // example, when only a confirm URL is entered, validation stops here.
        if (!KioskSettingsValidator.IsInputFolderConfigured(KioskInputWatchFolder) || !Directory.Exists(KioskInputWatchFolder))
        {
            return Strings.Settings_Kiosk_Invalid_InputWatchFolder;
        }
        // The archive root is checked only by the validator, with no Directory.Exists test, unlike
        // the two other folders.
        if (!KioskSettingsValidator.IsArchiveRootValid(KioskArchiveRoot))
        {
            return Strings.Settings_Kiosk_Invalid_ArchiveRoot;
        }
        // Like the watch folder, the scanner folder must both pass the validator and already
        // exist.
        if (!KioskSettingsValidator.IsScannerFolderConfigured(KioskScannerOutputFolder) || !Directory.Exists(KioskScannerOutputFolder))
        {
            return Strings.Settings_Kiosk_Invalid_ScannerOutputFolder;
        }
        if (!KioskSettingsValidator.IsMediaCategoryConfigured(KioskMediaAttachmentCategory))
        {
            return Strings.Settings_Kiosk_Invalid_MediaCategory;
        }
        // Only the success flag of the parse is used; the parsed value is discarded.
        if (!KioskSettingsValidator.TryParseConfirmBaseUrl(KioskConfirmBaseUrl, out _))
        {
            return Strings.Settings_Kiosk_Invalid_ConfirmBaseUrl;
        }
        return null;
    }

    /// <summary>
    /// Opens a single-folder picker titled with the given text and passes the chosen local path to
    /// the assign callback; cancelling, or picking a folder without a local path, leaves the target
    /// unchanged.
    /// </summary>
    private async Task BrowseFolderAsync(string title, Action<string> assign)
    {
        Window? owner = GetOwner();
        // Without a classic desktop main window or a storage provider the command does nothing and
        // shows no message.
        if (owner?.StorageProvider == null) return;

        FolderPickerOpenOptions options = new()
        {
            Title = title,
            AllowMultiple = false
        };
        IReadOnlyList<IStorageFolder> result = await owner.StorageProvider.OpenFolderPickerAsync(options);
        if (result == null || result.Count == 0) return;

        // TryGetLocalPath returns null for storage that has no file-system path, which the blank
        // check below filters out.
        string? path = result[0].TryGetLocalPath();
        if (!string.IsNullOrWhiteSpace(path))
        {
            assign(path);
        }
    }

    /// <summary>
    /// Performs the same steps as BrowseFolderAsync with the output-root title and always assigns
    /// OutputRootPath.
    /// </summary>
    private async Task BrowseOutputRootAsync()
    {
        Window? owner = GetOwner();
        if (owner?.StorageProvider == null) return;

        FolderPickerOpenOptions options = new()
        {
            Title = Strings.Settings_Print_OutputRoot,
            AllowMultiple = false
        };
        IReadOnlyList<IStorageFolder> result = await owner.StorageProvider.OpenFolderPickerAsync(options);
        if (result == null || result.Count == 0) return;

        string? path = result[0].TryGetLocalPath();
        if (!string.IsNullOrWhiteSpace(path))
        {
            OutputRootPath = path;
        }
    }

    /// <summary>
    /// Lets the user pick several folders at once and appends them to the search-root text, one per
    /// line.
    /// </summary>
    private async Task AddRawSearchRootAsync()
    {
        Window? owner = GetOwner();
        if (owner?.StorageProvider == null) return;

        FolderPickerOpenOptions options = new()
        {
            Title = Strings.Settings_Print_RawSearchRoots,
            AllowMultiple = true
        };
        IReadOnlyList<IStorageFolder> result = await owner.StorageProvider.OpenFolderPickerAsync(options);
        if (result == null || result.Count == 0) return;

        // Re-parsing the current text also trims entries and drops blank lines, so the rewritten
        // text is normalized even if nothing new is added.
        List<string> current = SplitLines(RawSearchRootsText);
        foreach (IStorageFolder folder in result)
        {
            string? path = folder.TryGetLocalPath();
            // Duplicates are skipped by exact, case-sensitive string comparison; with "C:\A"
            // present, picking "C:\A" and "C:\B" adds only "C:\B".
            if (!string.IsNullOrWhiteSpace(path) && !current.Contains(path))
            {
                current.Add(path);
            }
        }

        RawSearchRootsText = string.Join(Environment.NewLine, current);
    }

    /// <summary>
    /// Splits on both CR and LF, so Windows and Unix line endings give the same result; "a\r\n\r\n
    /// b " becomes ["a","b"], and blank input gives an empty list.
    /// </summary>
    private static List<string> SplitLines(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return new List<string>();

        return text
            .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(l => l.Trim())
            .Where(l => l.Length > 0)
            .ToList();
    }

    /// <summary>
    /// Both ',' and ';' separate entries; "jpg; png, ,tif" becomes ["jpg","png","tif"] because
    /// whitespace-only entries are removed after trimming.
    /// </summary>
    private static List<string> SplitCommas(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return new List<string>();

        return text
            .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(l => l.Trim())
            .Where(l => l.Length > 0)
            .ToList();
    }

    /// <summary>
    /// Returns null outside a classic desktop lifetime or before the main window exists; every
    /// picker command then returns early.
    /// </summary>
    private static Window? GetOwner()
    {
        // The main window serves as the owner whose storage provider opens the folder pickers.
        return (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
    }

    /// <summary>
    /// Two-step confirmation: the first click arms the button (the label
    /// switches to "click again to confirm") and arms an auto-reset after
    /// ten seconds; the second click wipes every data table. The arming
    /// guards against an accidental click destroying local data.
    /// </summary>
    private async Task ClearDatabaseAsync()
    {
        // First click: arm, show the hint and schedule the auto-disarm; the wipe itself runs only
        // on a click while armed.
        if (!IsClearConfirmArmed)
        {
            IsClearConfirmArmed = true;
            StatusMessage = Strings.Settings_Ui_ClearDatabase_Hint;
            // The timer task is not awaited, so the command completes at once and the button can
            // take the confirming click.
            _ = Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(10));
                // The disarm touches bound properties, so it is posted back to the UI thread after
                // the delay on the worker.
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    // Disarms only if still armed and no wipe is running, so it does not clear the
                    // progress or result message of a wipe that was started in the meantime.
                    if (IsClearConfirmArmed && !IsClearingDatabase)
                    {
                        IsClearConfirmArmed = false;
                        StatusMessage = string.Empty;
                    }
                });
            });
            return;
        }

        // The clearing flag is set before disarming, which keeps the pending timer check from
        // blanking the status during the wipe.
        IsClearingDatabase = true;
        IsClearConfirmArmed = false;
        StatusMessage = Strings.Settings_Ui_ClearDatabase_Running;
        try
        {
            // The synchronous deletes run on a worker thread to keep the UI responsive.
            await Task.Run(WipeAllTables);
            StatusMessage = Strings.Settings_Ui_ClearDatabase_Done;

            // The main window view model comes from the service locator; if it is not registered,
            // the badge refresh is skipped.
            MainWindowViewModel? main = App.GetService<MainWindowViewModel>();
            if (main != null)
            {
                // After the rows are gone, the main window's sync badge is refreshed on the UI
                // thread so it reflects the emptied database.
                await Dispatcher.UIThread.InvokeAsync(main.RefreshSyncBadge);
            }
        }
        catch (Exception ex)
        {
            StatusMessage = string.Format(Strings.Settings_Ui_ClearDatabase_Failed_Format, ex.Message);
        }
        finally
        {
            // Re-enables the clear command after either outcome; the button stays disarmed and
            // needs two clicks again.
            IsClearingDatabase = false;
        }
    }

    /// <summary>
    /// Deletes the rows of every data table. The database itself and the
    /// schema remain; sync starts over as on a fresh installation. Children
    /// are deleted before parents so the reference constraints hold.
    /// </summary>
    private static void WipeAllTables()
    {
        IServiceProvider? services = App.Services;
        // Without a service provider the method returns without deleting anything.
        if (services == null) return;
        using IServiceScope scope = services.CreateScope();

        // The context comes from a new scope, so it is disposed with the scope when this method
        // ends and is not shared with other screens.
        RennoViaDbContext context = scope.ServiceProvider.GetRequiredService<RennoViaDbContext>();

        // The fixed order is the deletion order; a new table has to go before every table it
        // references.
        string[] tables =
        {
            "KioskShipmentPhotos",
            "KioskShipments",
            "PrintStatusWriteQueueRows",
            "OrderItems",
            "Orders",
            "PrintJobMedias",
            "PrintJobs",
            "PrintingProfiles",
            "ProductTrees",
            "ProductCategoryProperties",
            "MandatoryProducts",
            "Products",
            "ProductCategories",
            "GlobalProperties",
            "Medias",
            "MediaCategories",
            "ShopSyncCursors",
            "SyncSessions",
            "SyncStates",
            "MigrationMarkers",
        };
        Exception? firstError = null;
        foreach (string table in tables)
        {
            try
            {
                // Each DELETE runs as its own statement, with no enclosing transaction, so tables
                // already cleared stay cleared when a later one fails.
                context.Database.ExecuteSqlRaw("DELETE FROM " + table);
            }
            catch (Exception ex)
            {
                /* A failing table does not stop the others;
                   the remaining tables are still cleared. */
                firstError ??= ex;
            }
        }
        if (firstError != null) throw firstError;
    }
}
