/*
 * Drives a kiosk screen through three stages: a gallery of image files from a watched folder, a
 * processing stage while a shipment is created from the chosen files, and a result stage with a QR
 * code and an aggregation code. A folder watcher and a drain timer call back into RefreshGallery
 * and RefreshAttentionAsync, which rebuild the tile list and the attention count. Decoding and
 * service calls run on pool threads, and each continuation checks _disposed and the current state
 * before touching properties. OnEnterAsync must run before the gallery fills, and Dispose, reached
 * through OnExit, stops watching and frees every bitmap.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Helpers;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk.Dtos;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;
using AvaloniaBitmap = Avalonia.Media.Imaging.Bitmap;
using AvaloniaDispatcher = Avalonia.Threading.Dispatcher;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

/// <summary>
/// Every bitmap this class receives from a cache or the QR generator is disposed here once it
/// leaves view: in ClosePreview, ClearResultThumbnails, ReleaseThumbnail calls, the stale-result
/// branches and Dispose.
/// </summary>
public class KioskViewModel : BaseViewModel, IDisposable
{
    /// <summary>
    /// Each service call opens its own scope, so scoped services live for one operation and are
    /// released when its using block ends.
    /// </summary>
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly MainWindowViewModel _shell;
    private readonly OrderPrintToolOption _option;
    /// <summary>
    /// Optional; every log call goes through ?. so a missing logger just skips logging.
    /// </summary>
    private readonly ILogger<KioskViewModel>? _logger;

    /// <summary>
    /// Optional; without it both copy commands do nothing.
    /// </summary>
    private readonly IClipboardService? _clipboard;
    /// <summary>
    /// Serves both the gallery tiles and the result-stage thumbnails, so a deleted file's path must
    /// be invalidated here.
    /// </summary>
    private readonly KioskImageCache _thumbnails;
    private readonly KioskImageCache _previews;
    /// <summary>
    /// Replaced on every OnEnterAsync; the old instance is disposed before its replacement is
    /// built.
    /// </summary>
    private KioskFolderWatcher? _watcher;
    /// <summary>
    /// Belongs to the current confirm run; ConfirmSelectionAsync disposes the previous source
    /// before creating a new one, and CancelProcessing cancels whichever is current.
    /// </summary>
    private CancellationTokenSource? _createCts;
    /// <summary>
    /// Resolved on the first OnEnterAsync only, so TickCompleted is subscribed once however often
    /// the screen is entered or retried.
    /// </summary>
    private KioskDrainTimer? _drainTimer;
    /// <summary>
    /// Set first thing in Dispose; async continuations check it and drop their results instead of
    /// writing to a disposed view model.
    /// </summary>
    private bool _disposed;

    private const int PreviewWidth = 1400;

    public KioskViewModel(
        IServiceScopeFactory scopeFactory,
        MainWindowViewModel shell,
        OrderPrintToolOption option,
        ILogger<KioskViewModel>? logger = null,
        IClipboardService? clipboard = null)
    {
        _scopeFactory = scopeFactory ?? throw new ArgumentNullException(nameof(scopeFactory));
        _shell = shell ?? throw new ArgumentNullException(nameof(shell));
        _option = option ?? throw new ArgumentNullException(nameof(option));
        _logger = logger;
        _clipboard = clipboard;

        // The thumbnail cache is built with many entries at a small width, while the preview cache
        // keeps only three large images, as a single PreviewImage is shown at a time.
        _thumbnails = new KioskImageCache(maxEntries: 200, thumbnailWidth: 240);
        _previews = new KioskImageCache(maxEntries: 3, thumbnailWidth: PreviewWidth);

        // Refreshing is synchronous and is wrapped in a completed task to fit AsyncRelayCommand.
        RefreshCommand = new AsyncRelayCommand(() =>
        {
            RefreshGallery();
            return Task.CompletedTask;
        });
        DeleteFileCommand = new RelayCommand<KioskFileViewModel>(DeleteFile);
        ToggleSelectionCommand = new RelayCommand<KioskFileViewModel>(ToggleSelection);
        // Enabled only while CanConfirm holds; the SelectedFileCount and IsBusy setters re-raise
        // CanExecuteChanged when they change.
        ConfirmSelectionCommand = new AsyncRelayCommand(ConfirmSelectionAsync, () => CanConfirm);
        CancelProcessingCommand = new RelayCommand(CancelProcessing, () => IsProcessingStage);
        NewCustomerCommand = new RelayCommand(NewCustomer);
        BackToGalleryCommand = new RelayCommand(() => CurrentStage = KioskStage.Gallery);
        ShowHomeCommand = _shell.ShowHomeCommand;
        ShowAttentionCommand = new AsyncRelayCommand(LoadAttentionAsync);
        DismissAttentionCommand = new AsyncRelayCommand<KioskShipmentDto>(DismissAttentionAsync);
        CloseAttentionCommand = new RelayCommand(() => IsAttentionPanelOpen = false);
        // Retry reruns OnEnterAsync, which rebuilds the watcher from the current options.
        RetryWatchCommand = new AsyncRelayCommand(OnEnterAsync);
        ShowPreviewCommand = new AsyncRelayCommand<KioskFileViewModel>(ShowPreviewAsync);
        ClosePreviewCommand = new RelayCommand(ClosePreview);
        CopyUrlCommand = new AsyncRelayCommand(() => CopyToClipboardAsync(ConfirmUrl));
        CopyCodeCommand = new AsyncRelayCommand(() => CopyToClipboardAsync(AggregationCode));
    }

    private KioskStage _currentStage;
    private int _selectedFileCount;
    private bool _isWatcherFaulted;
    private bool _isBusy;
    private AvaloniaBitmap? _previewImage;
    private bool _isPreviewOpen;
    private double _progress;
    private bool _hasProcessingError;
    private AvaloniaBitmap? _qrImage;
    private int _attentionCount;
    private bool _isAttentionPanelOpen;

    public ObservableCollection<KioskFileViewModel> Files { get; } = new();

    public ICommand RefreshCommand { get; }
    public ICommand DeleteFileCommand { get; }
    public ICommand ToggleSelectionCommand { get; }
    public ICommand ConfirmSelectionCommand { get; }
    public ICommand CancelProcessingCommand { get; }
    public ICommand NewCustomerCommand { get; }
    public ICommand BackToGalleryCommand { get; }
    public ICommand ShowHomeCommand { get; }
    public ICommand ShowAttentionCommand { get; }
    public ICommand DismissAttentionCommand { get; }
    public ICommand CloseAttentionCommand { get; }
    public ICommand RetryWatchCommand { get; }
    public ICommand ShowPreviewCommand { get; }
    public ICommand ClosePreviewCommand { get; }
    public ICommand CopyUrlCommand { get; }
    public ICommand CopyCodeCommand { get; }

    public KioskStage CurrentStage
    {
        get => _currentStage;
        private set
        {
            if (SetProperty(ref _currentStage, value))
            {
                OnPropertyChanged(nameof(IsGalleryStage));
                OnPropertyChanged(nameof(IsProcessingStage));
                OnPropertyChanged(nameof(IsResultStage));
                (CancelProcessingCommand as RelayCommand)?.RaiseCanExecuteChanged();

                // Leaving the gallery closes the preview, so its bitmap is disposed rather than
                // kept behind the processing or result view.
                if (value != KioskStage.Gallery) ClosePreview();
            }
        }
    }

    public bool IsGalleryStage => CurrentStage == KioskStage.Gallery;
    public bool IsProcessingStage => CurrentStage == KioskStage.Processing;
    public bool IsResultStage => CurrentStage == KioskStage.Result;

    private IKioskOptions Options => _option;

    /// <summary>
    /// The configured count is floored at 1, so a setting of 0 or -2 still asks for one photo and
    /// confirm can never be enabled with nothing selected.
    /// </summary>
    public int PhotoCount => Math.Max(1, Options.PhotoCount);

    public int SelectedFileCount
    {
        get => _selectedFileCount;
        private set
        {
            if (SetProperty(ref _selectedFileCount, value))
            {
                OnPropertyChanged(nameof(CanConfirm));
                OnPropertyChanged(nameof(ConfirmLabel));
                (ConfirmSelectionCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
            }
        }
    }

    /// <summary>
    /// Requires an exact match: with PhotoCount 4, three selected tiles keep confirm disabled, and
    /// ToggleSelection refuses a fifth.
    /// </summary>
    public bool CanConfirm => SelectedFileCount == PhotoCount && !IsBusy;

    public string ConfirmLabel => string.Format(Strings.Kiosk_Gallery_Confirm_Format, SelectedFileCount, PhotoCount);

    private string _galleryMessage = string.Empty;
    public string GalleryMessage
    {
        get => _galleryMessage;
        private set => SetProperty(ref _galleryMessage, value);
    }

    private bool _isFolderAvailable = true;
    public bool IsFolderAvailable
    {
        get => _isFolderAvailable;
        private set
        {
            if (SetProperty(ref _isFolderAvailable, value)) OnPropertyChanged(nameof(CanRetryWatch));
        }
    }

    public bool IsWatcherFaulted
    {
        get => _isWatcherFaulted;
        private set
        {
            if (SetProperty(ref _isWatcherFaulted, value)) OnPropertyChanged(nameof(CanRetryWatch));
        }
    }

    /// <summary>
    /// True when the folder is missing or the watcher has faulted; both setters re-raise it.
    /// </summary>
    public bool CanRetryWatch => !IsFolderAvailable || IsWatcherFaulted;

    public bool IsBusy
    {
        get => _isBusy;
        private set
        {
            if (SetProperty(ref _isBusy, value))
            {
                // Being busy blocks a second confirm while a shipment is still being created.
                OnPropertyChanged(nameof(CanConfirm));
                (ConfirmSelectionCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
            }
        }
    }

    public AvaloniaBitmap? PreviewImage
    {
        get => _previewImage;
        private set => SetProperty(ref _previewImage, value);
    }

    private string _previewFileName = string.Empty;
    public string PreviewFileName
    {
        get => _previewFileName;
        private set => SetProperty(ref _previewFileName, value);
    }

    public bool IsPreviewOpen
    {
        get => _isPreviewOpen;
        private set => SetProperty(ref _isPreviewOpen, value);
    }

    public async Task ShowPreviewAsync(KioskFileViewModel? file)
    {
        if (file == null) return;

        var path = file.FilePath;

        // The old image is disposed and the new path recorded before decoding, so the overlay
        // opens at once and the later check can tell whether this request is still current.
        PreviewImage?.Dispose();
        PreviewImage = null;
        PreviewFileName = file.FileName;
        _previewFilePath = path;
        IsPreviewOpen = true;

        // Decodes through the preview cache off the UI thread; a null result leaves the overlay
        // open with no image.
        var image = await Task.Run(() => _previews.GetOrLoad(path));

        // Drops the decode if the view model was disposed, the preview closed, or another file was
        // opened meanwhile: open A then B quickly, and A's late image finds _previewFilePath set
        // to B and is disposed.
        if (_disposed || !IsPreviewOpen || !string.Equals(_previewFilePath, path, StringComparison.OrdinalIgnoreCase))
        {
            image?.Dispose();
            return;
        }

        PreviewImage = image;
    }

    public void ClosePreview()
    {
        IsPreviewOpen = false;
        PreviewFileName = string.Empty;
        _previewFilePath = string.Empty;

        // The image is detached from the property before it is disposed, so PreviewImage never
        // exposes a disposed bitmap.
        var image = PreviewImage;
        PreviewImage = null;
        image?.Dispose();
    }

    public double Progress
    {
        get => _progress;
        private set => SetProperty(ref _progress, value);
    }

    private string _statusMessage = string.Empty;
    public string StatusMessage
    {
        get => _statusMessage;
        private set => SetProperty(ref _statusMessage, value);
    }

    public bool HasProcessingError
    {
        get => _hasProcessingError;
        private set => SetProperty(ref _hasProcessingError, value);
    }

    public AvaloniaBitmap? QrImage
    {
        get => _qrImage;
        private set => SetProperty(ref _qrImage, value);
    }

    private string _confirmUrl = string.Empty;
    public string ConfirmUrl
    {
        get => _confirmUrl;
        private set => SetProperty(ref _confirmUrl, value);
    }

    private string _aggregationCode = string.Empty;
    public string AggregationCode
    {
        get => _aggregationCode;
        private set => SetProperty(ref _aggregationCode, value);
    }

    private string _copyFeedback = string.Empty;
    public string CopyFeedback
    {
        get => _copyFeedback;
        private set => SetProperty(ref _copyFeedback, value);
    }

    public async Task CopyToClipboardAsync(string value)
    {
        // Does nothing without a clipboard service or for blank text, such as ConfirmUrl before
        // any result exists.
        if (_clipboard == null || string.IsNullOrWhiteSpace(value)) return;

        bool copied;
        try
        {
            copied = await _clipboard.SetTextAsync(value);
        }
        catch (Exception exception)
        {
            // A failure is only logged; CopyFeedback keeps its previous text.
            _logger?.LogWarning(exception, "Could not copy to the clipboard");
            return;
        }

        // Feedback appears only when SetTextAsync reports success and the view model is still
        // alive.
        if (!_disposed && copied) CopyFeedback = Strings.Kiosk_Result_Copied;
    }

    /// <summary>
    /// Owns its bitmaps; ClearResultThumbnails disposes them before emptying the list.
    /// </summary>
    public ObservableCollection<AvaloniaBitmap> ResultThumbnails { get; } = new();

    public int AttentionCount
    {
        get => _attentionCount;
        private set
        {
            if (SetProperty(ref _attentionCount, value))
            {
                OnPropertyChanged(nameof(HasAttention));
                OnPropertyChanged(nameof(AttentionLabel));
            }
        }
    }

    public bool HasAttention => AttentionCount > 0;
    public string AttentionLabel => string.Format(Strings.Kiosk_Attention_Banner_Format, AttentionCount);

    public bool IsAttentionPanelOpen
    {
        get => _isAttentionPanelOpen;
        private set => SetProperty(ref _isAttentionPanelOpen, value);
    }

    public ObservableCollection<KioskShipmentDto> AttentionShipments { get; } = new();

    public Task OnEnterAsync()
    {
        var folder = Options.InputWatchFolder;
        // The earlier watcher is disposed before a new one is built from the current options, so
        // retries don't leave watchers behind.
        _watcher?.Dispose();
        _watcher = new KioskFolderWatcher(folder, Options.InputExtensions, logger: _logger);

        _watcher.Changed += (_, _) => RefreshGallery();
        // On a fault the folder is rechecked, so IsFolderAvailable shows whether the folder itself
        // is gone or only the watcher stopped.
        _watcher.Faulted += (_, message) =>
        {
            IsWatcherFaulted = true;
            IsFolderAvailable = Directory.Exists(folder);
            GalleryMessage = Strings.Kiosk_Gallery_WatcherStopped + " " + message;
        };
        // Cleared after the handlers are attached, so a retry removes the faulted state.
        IsWatcherFaulted = false;

        if (_drainTimer == null)
        {
            _drainTimer = App.GetService<KioskDrainTimer>();
            if (_drainTimer != null) _drainTimer.TickCompleted += OnDrainTick;
        }

        // When the watcher can't start, tiles are dropped and the selection reset, so nothing from
        // an earlier folder can be confirmed; the attention count still refreshes.
        if (!_watcher.TryStart())
        {
            IsFolderAvailable = false;
            GalleryMessage = FormatFolderMissing(folder);
            foreach (var file in Files) file.ReleaseThumbnail();
            Files.Clear();
            SelectedFileCount = 0;
            return RefreshAttentionAsync();
        }

        IsFolderAvailable = true;
        GalleryMessage = string.Empty;
        // Fills the gallery once now; later changes arrive through the Changed event.
        RefreshGallery();
        return RefreshAttentionAsync();
    }

    /// <summary>
    /// A blank folder setting is shown as not configured rather than as an empty path.
    /// </summary>
    private static string FormatFolderMissing(string folder) =>
        string.Format(Strings.Kiosk_Gallery_FolderMissing_Format,
            "[6207] " +
            (string.IsNullOrWhiteSpace(folder) ? "(not configured)" : folder));

    /// <summary>
    /// Leaving the screen disposes the view model.
    /// </summary>
    public void OnExit()
    {
        Dispose();
    }

    /// <summary>
    /// Path the preview was last opened for, empty when closed; compared case-insensitively to spot
    /// stale decodes and removed or deleted files.
    /// </summary>
    private string _previewFilePath = string.Empty;

    private void OnDrainTick(object? sender, EventArgs e)
    {
        // Discarding the task is harmless here because RefreshAttentionAsync catches every
        // exception itself.
        _ = RefreshAttentionAsync();
    }

    public void Dispose()
    {
        // Set before anything is freed, so in-flight decodes and service calls see it when they
        // return and drop their results.
        _disposed = true;

        if (_drainTimer != null)
        {
            // Unsubscribing stops the timer, resolved from the app container, from calling back
            // into this instance.
            _drainTimer.TickCompleted -= OnDrainTick;
            _drainTimer = null;
        }

        _watcher?.Dispose();
        _watcher = null;
        _createCts?.Dispose();
        _createCts = null;

        // Tile, result, preview and QR bitmaps are released before the caches themselves are
        // disposed.
        foreach (var file in Files) file.ReleaseThumbnail();
        ClearResultThumbnails();
        ClosePreview();
        QrImage?.Dispose();
        QrImage = null;

        _thumbnails.Dispose();
        _previews.Dispose();
    }

    public void RefreshGallery()
    {
        var folder = Options.InputWatchFolder;

        // A missing folder leaves the current tiles in place and only flags the folder as
        // unavailable.
        if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
        {
            IsFolderAvailable = false;
            GalleryMessage = FormatFolderMissing(folder);
            return;
        }

        IsFolderAvailable = true;

        // Only files whose extension is in the configured set are listed, sorted
        // case-insensitively, which is the order tiles are kept in.
        var extensions = FileExtensionSet.Build(Options.InputExtensions);
        List<string> onDisk;

        try
        {
            onDisk = Directory.EnumerateFiles(folder)
                              .Where(p => FileExtensionSet.Matches(extensions, p))
                              .OrderBy(p => p, StringComparer.OrdinalIgnoreCase)
                              .ToList();
        }
        catch (Exception exception)
        {
            // If enumeration fails, the gallery keeps its last state.
            _logger?.LogWarning(exception, "Could not enumerate kiosk input folder {Folder}", folder);
            return;
        }

        // Both lookups ignore case, matching how paths are compared everywhere else in this class.
        var existing = Files.ToDictionary(f => f.FilePath, StringComparer.OrdinalIgnoreCase);
        var onDiskSet = new HashSet<string>(onDisk, StringComparer.OrdinalIgnoreCase);

        // Files can disappear behind the kiosk's back, so a stored selection must be recountable.
        var removedSelection = false;
        foreach (var file in Files.Where(f => !onDiskSet.Contains(f.FilePath)).ToList())
        {
            if (file.IsSelected) removedSelection = true;
            // A preview that shows a vanished file is closed.
            if (IsPreviewOpen && string.Equals(_previewFilePath, file.FilePath, StringComparison.OrdinalIgnoreCase)) ClosePreview();
            file.ReleaseThumbnail();
            _thumbnails.Invalidate(file.FilePath);
            _previews.Invalidate(file.FilePath);
            Files.Remove(file);
        }

        // Reordered in place rather than cleared and rebuilt, so a slow share
        // never repaints thumbnails that had already arrived.
        var changed = new List<KioskFileViewModel>();

        for (var i = 0; i < onDisk.Count; i++)
        {
            if (existing.TryGetValue(onDisk[i], out var file))
            {
                // Existing tiles stay in place; only those whose file changed on disk are queued
                // for a new thumbnail.
                if (file.HasChangedOnDisk()) changed.Add(file);
                continue;
            }

            var tile = new KioskFileViewModel(onDisk[i]);
            // Inserting each new path at its sorted index keeps Files in disk order: with tiles
            // [a, c] and disk [a, b, c], b goes in at index 1; the clamp keeps Insert within
            // bounds.
            var at = Math.Min(i, Files.Count);
            Files.Insert(at, tile);
            changed.Add(tile);
        }

        // Recounted after removals, so a vanished selected file no longer counts toward
        // PhotoCount.
        RecountSelection();

        // A lost selection takes precedence over the empty-folder message.
        GalleryMessage = removedSelection ? Strings.Kiosk_Gallery_SelectedFileGone : Files.Count == 0 ? Strings.Kiosk_Gallery_Empty : string.Empty;

        // Thumbnails load in the background; this method returns without waiting for them.
        if (changed.Count > 0) _ = LoadThumbnailsAsync(changed);
    }

    private async Task LoadThumbnailsAsync(IReadOnlyList<KioskFileViewModel> targets)
    {
        // Decodes one tile at a time, in the given order.
        foreach (var tile in targets)
        {
            if (_disposed) return;

            var path = tile.FilePath;
            // The stamp is read before decoding, so the stamp stored with the bitmap never
            // describes a newer file than the one decoded.
            var stamp = KioskFileViewModel.ReadStamp(path);

            var bitmap = await Task.Run(() => _thumbnails.GetOrLoad(path));
            // A failed decode leaves the tile's current thumbnail as it is.
            if (bitmap == null || _disposed) continue;

            // Applied through the UI dispatcher, with the tile checked against Files there, just
            // before use.
            await AvaloniaDispatcher.UIThread.InvokeAsync(() =>
            {
                // Tile may have been deleted or refreshed away while decoding.
                if (_disposed || !Files.Contains(tile))
                {
                    bitmap.Dispose();
                    return;
                }

                tile.SetThumbnail(bitmap, stamp);
            });
        }
    }

    private void ToggleSelection(KioskFileViewModel? file)
    {
        if (file == null) return;

        // Deselecting is always allowed; selecting is refused once PhotoCount tiles are chosen,
        // with a message naming the cap.
        if (!file.IsSelected && SelectedFileCount >= PhotoCount)
        {
            GalleryMessage = string.Format(Strings.Kiosk_Gallery_SelectionCap_Format, PhotoCount);
            return;
        }

        file.IsSelected = !file.IsSelected;
        GalleryMessage = string.Empty;
        RecountSelection();
    }

    /// <summary>
    /// Counted from the tiles rather than tracked step by step, so removals, deletes and resets
    /// can't leave the count out of step.
    /// </summary>
    private void RecountSelection() => SelectedFileCount = Files.Count(f => f.IsSelected);

    private void DeleteFile(KioskFileViewModel? file)
    {
        if (file == null) return;

        try
        {
            file.ReleaseThumbnail();
            if (IsPreviewOpen && string.Equals(_previewFilePath, file.FilePath, StringComparison.OrdinalIgnoreCase)) ClosePreview();

            // No key must outlive its subject: the OS can hand this path to the
            // next arrival, whose tile would otherwise paint the old photo.
            _thumbnails.Invalidate(file.FilePath);
            _previews.Invalidate(file.FilePath);

            // A file that is already gone is not an error; the tile is still removed.
            if (File.Exists(file.FilePath)) File.Delete(file.FilePath);

            Files.Remove(file);
            RecountSelection();
        }
        catch (Exception exception)
        {
            // On failure the tile stays in the list and the exception text is shown in the
            // gallery.
            _logger?.LogWarning(exception, "Could not delete kiosk input file {Path}", file.FilePath);
            GalleryMessage = exception.Message;
        }
    }

    private async Task ConfirmSelectionAsync()
    {
        // Paths are copied in gallery order before any await, so later refreshes can't change what
        // is sent.
        var selected = Files.Where(f => f.IsSelected).Select(f => f.FilePath).ToList();
        // Returns without any change unless exactly PhotoCount tiles are selected.
        if (selected.Count != PhotoCount) return;

        IsBusy = true;
        HasProcessingError = false;
        Progress = 0;
        StatusMessage = Strings.Kiosk_Phase_Reserve;
        CurrentStage = KioskStage.Processing;

        // A new token source per confirm; CancelProcessing cancels this one.
        _createCts?.Dispose();
        _createCts = new CancellationTokenSource();
        var token = _createCts.Token;

        // Progress<T> captures the context it is created on, so this handler runs there rather
        // than on the pool thread that reports.
        var progress = new Progress<KioskProgressDto>(p =>
        {
            Progress = p.Fraction;
            StatusMessage = PhaseLabel(p.Phase);
        });

        try
        {
            // The scope is created and disposed inside the pool task, so the service lives for
            // this one shipment; if the token is already cancelled, Task.Run throws into the catch
            // below.
            var result = await Task.Run(async () =>
            {
                using var scope = _scopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IKioskShipmentService>();
                return await service.CreateShipmentAsync(selected, progress, token);
            }, token);

            if (_disposed) return;

            // A failed result shows all error messages one per line, or nothing if Errors is null,
            // and refreshes the attention count; the stage stays Processing with the error flag
            // set.
            if (!result.IsSuccess || result.Value == null)
            {
                HasProcessingError = true;
                StatusMessage = string.Join(Environment.NewLine, result.Errors?.Select(e => e.Message) ?? Array.Empty<string>());

                await RefreshAttentionAsync();
                return;
            }

            ShowResult(result.Value);
        }
        catch (Exception exception)
        {
            // A thrown exception, cancellation included, also leaves the processing stage showing
            // the message, without refreshing the attention count.
            _logger?.LogError(exception, "Kiosk confirm failed unexpectedly");
            HasProcessingError = true;
            StatusMessage = exception.Message;
        }
        finally
        {
            // Cleared on every path, which re-enables confirm.
            IsBusy = false;
        }
    }

    private void CancelProcessing()
    {
        try
        {
            // Cancel on a disposed source throws ObjectDisposedException; that is ignored, as
            // nothing is left to cancel.
            _createCts?.Cancel();
        }
        catch (ObjectDisposedException)
        {
        }
    }

    private void ShowResult(KioskShipmentDto shipment)
    {
        AggregationCode = shipment.AggregationKey;
        ConfirmUrl = shipment.ConfirmUrl;
        CopyFeedback = string.Empty;

        // The previous QR bitmap is disposed before a new one is generated from the confirm URL.
        QrImage?.Dispose();
        QrImage = QrCodeGenerator.Create(shipment.ConfirmUrl, 12);

        ClearResultThumbnails();
        // Loads synchronously from the thumbnail cache in PhotoIndex order; a photo whose image
        // can't be loaded is skipped, so fewer than PhotoCount may show.
        foreach (var photo in shipment.Photos.OrderBy(p => p.PhotoIndex))
        {
            var bitmap = _thumbnails.GetOrLoad(photo.ThumbnailPath);
            if (bitmap != null) ResultThumbnails.Add(bitmap);
        }

        // Progress is set to full before switching to the result stage.
        Progress = 1;
        CurrentStage = KioskStage.Result;
    }

    private void ClearResultThumbnails()
    {
        foreach (var bitmap in ResultThumbnails) bitmap.Dispose();
        ResultThumbnails.Clear();
    }

    private void NewCustomer()
    {
        // Clears the selection and all result state, then returns to the gallery and rescans the
        // folder and the attention count.
        foreach (var file in Files) file.IsSelected = false;
        RecountSelection();

        ClearResultThumbnails();
        QrImage?.Dispose();
        QrImage = null;
        AggregationCode = string.Empty;
        ConfirmUrl = string.Empty;
        CopyFeedback = string.Empty;

        Progress = 0;
        StatusMessage = string.Empty;
        HasProcessingError = false;

        CurrentStage = KioskStage.Gallery;
        RefreshGallery();

        _ = RefreshAttentionAsync();
    }

    /// <summary>
    /// Any phase not listed maps to the Done label.
    /// </summary>
    private static string PhaseLabel(KioskProgressPhase phase) => phase switch
    {
        KioskProgressPhase.Reserve => Strings.Kiosk_Phase_Reserve,
        KioskProgressPhase.Move => Strings.Kiosk_Phase_Move,
        KioskProgressPhase.Thumbnail => Strings.Kiosk_Phase_Thumbnail,
        KioskProgressPhase.Upload => Strings.Kiosk_Phase_Upload,
        KioskProgressPhase.Finalize => Strings.Kiosk_Phase_Finalize,
        _ => Strings.Kiosk_Phase_Done,
    };

    public async Task RefreshAttentionAsync()
    {
        try
        {
            var count = await Task.Run(() =>
            {
                using var scope = _scopeFactory.CreateScope();
                // The async call is blocked on inside the pool task, so the UI thread only awaits
                // the outer Task.Run.
                var result = scope.ServiceProvider.GetRequiredService<IKioskShipmentService>().GetAttentionCountAsync(CancellationToken.None).GetAwaiter().GetResult();
                // A failed result or a null value counts as 0, which hides the banner.
                return result.IsSuccess && result.Value != null ? result.Value.Value : 0;
            });

            // Ignored after Dispose.
            if (_disposed) return;

            AttentionCount = count;
        }
        catch (Exception exception)
        {
            // On an exception the previous count stays.
            _logger?.LogWarning(exception, "Could not refresh the kiosk attention count");
        }
    }

    private async Task LoadAttentionAsync()
    {
        try
        {
            var result = await Task.Run(async () =>
            {
                using var scope = _scopeFactory.CreateScope();
                return await scope.ServiceProvider.GetRequiredService<IKioskShipmentService>().GetAttentionShipmentsAsync(CancellationToken.None);
            });

            if (_disposed) return;

            // The list is cleared even when the call fails, so the panel opens empty rather than
            // with stale entries.
            AttentionShipments.Clear();
            if (result.IsSuccess)
            {
                foreach (var shipment in result.Values) AttentionShipments.Add(shipment);
            }

            // The count is refreshed before the panel opens, so the banner matches the list just
            // loaded.
            await RefreshAttentionAsync();
            IsAttentionPanelOpen = true;
        }
        catch (Exception exception)
        {
            // An exception leaves the panel closed.
            _logger?.LogWarning(exception, "Could not load the kiosk attention list");
        }
    }

    private async Task DismissAttentionAsync(KioskShipmentDto? shipment)
    {
        if (shipment == null) return;

        try
        {
            using var scope = _scopeFactory.CreateScope();
            // The entry is removed and the count refreshed only after the acknowledgement returns;
            // an exception leaves it listed.
            await scope.ServiceProvider.GetRequiredService<IKioskShipmentService>().AcknowledgeAsync(shipment.Id, CancellationToken.None);

            AttentionShipments.Remove(shipment);
            await RefreshAttentionAsync();
        }
        catch (Exception exception)
        {
            _logger?.LogWarning(exception, "Could not dismiss kiosk shipment {Id}", shipment.Id);
        }
    }
}
