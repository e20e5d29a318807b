using System.Windows.Input;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Dtos;
using Strings = Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources.Strings;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

/// <summary>
/// ViewModel des Update-Dialogs. Spricht IUpdateService an, keine eigene Update-Logik.
///
/// Zustände (IsBusy mit CurrentStep-Anzeige):
///   - Initial    → Button „Nach Updates suchen" aktiv, Download/Install disabled
///   - Checking   → CheckForUpdateAsync läuft
///   - Available  → IsUpdateAvailable=true, Download-Button enabled
///   - Downloading → Progress live aus IUpdateService.Progress-Event
///   - ReadyToInstall → Install-Button enabled
///   - Installing → ApplyAsync läuft
///   - Error      → StatusLine zeigt den Fehlertext, Buttons reagieren auf Initial
/// </summary>
public class UpdateDialogViewModel : BaseViewModel, IDisposable
{
    private readonly IUpdateService? _service;
    private CancellationTokenSource? _cts;
    private bool _isBusy;
    private string _currentStep = string.Empty;
    private int _progressPercent;
    private string _statusLine = string.Empty;
    private string _currentVersion = string.Empty;
    private string _latestVersion = string.Empty;
    private string? _releaseNotesUrl;
    private long _packageSize;
    private bool _isUpdateAvailable;
    private bool _isReadyToInstall;
    private UpdateInfoDto? _info;
    private DownloadedPackageDto? _package;

    public UpdateDialogViewModel()
    {
        // The service can be absent; every action checks for null and reports that instead of
        // throwing.
        _service = App.GetService<IUpdateService>();
        if (_service is not null)
        {
            _service.Progress += OnProgress;
        }

        // Commands fire and forget their tasks; the async methods catch their own errors so
        // nothing escapes unobserved.
        CheckCommand = new RelayCommand(_ => _ = CheckAsync(), _ => !_isBusy);
        DownloadCommand = new RelayCommand(_ => _ = DownloadAsync(),
            _ => !_isBusy && _isUpdateAvailable);
        InstallCommand = new RelayCommand(_ => _ = InstallAsync(),
            _ => !_isBusy && _isReadyToInstall);
        CancelCommand = new RelayCommand(_ => Cancel(), _ => _isBusy);

        // The entry assembly version is shown until a check returns the service's CurrentVersion;
        // with no version it shows 0.0.0.0.
        CurrentVersion = (System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version
                          ?? new Version(0, 0, 0, 0)).ToString();
    }

    public bool IsBusy { get => _isBusy; private set { if (SetProperty(ref _isBusy, value)) RaiseAllCanExecuteChanged(); } }

    public string CurrentStep { get => _currentStep; private set => SetProperty(ref _currentStep, value); }

    public int ProgressPercent { get => _progressPercent; private set => SetProperty(ref _progressPercent, value); }

    public string StatusLine { get => _statusLine; private set => SetProperty(ref _statusLine, value); }

    public string CurrentVersion { get => _currentVersion; private set => SetProperty(ref _currentVersion, value); }

    public string LatestVersion { get => _latestVersion; private set => SetProperty(ref _latestVersion, value); }

    public string? ReleaseNotesUrl
    {
        get => _releaseNotesUrl;
        private set
        {
            if (SetProperty(ref _releaseNotesUrl, value))
            {
                OnPropertyChanged(nameof(HasReleaseNotes));
            }
        }
    }

    public bool HasReleaseNotes => !string.IsNullOrWhiteSpace(_releaseNotesUrl);

    public long PackageSize
    {
        get => _packageSize;
        private set
        {
            if (SetProperty(ref _packageSize, value))
            {
                OnPropertyChanged(nameof(PackageSizeMb));
            }
        }
    }

    /// <summary>Paket-Größe als menschenlesbarer String ("20.4 MB").</summary>
    public string PackageSizeMb
    {
        get
        {
            if (_packageSize <= 0) return string.Empty;
            // Binary megabytes: 21,390,950 bytes / 1,048,576 gives 20.4 MB; zero or negative sizes
            // show nothing.
            var mb = _packageSize / (1024.0 * 1024.0);
            return mb.ToString("0.0") + " MB";
        }
    }

    public bool IsUpdateAvailable { get => _isUpdateAvailable; private set { if (SetProperty(ref _isUpdateAvailable, value)) RaiseAllCanExecuteChanged(); } }

    public bool IsReadyToInstall { get => _isReadyToInstall; private set { if (SetProperty(ref _isReadyToInstall, value)) RaiseAllCanExecuteChanged(); } }

    public ICommand CheckCommand { get; }
    public ICommand DownloadCommand { get; }
    public ICommand InstallCommand { get; }
    public ICommand CancelCommand { get; }

    private async Task CheckAsync()
    {
        if (_service is null)
        {
            StatusLine = Strings.Update_ServiceUnavailable;
            return;
        }

        IsBusy = true;
        StatusLine = Strings.Update_Checking;
        // A new token source per operation; the finally block disposes it and clears the field so
        // Cancel only reaches a running operation.
        _cts = new CancellationTokenSource();
        try
        {
            var result = await _service.CheckForUpdateAsync(_cts.Token);
            if (!result.IsSuccess)
            {
                StatusLine = string.Format(Strings.Update_CheckFailed_Format, string.Join("; ", result.Errors.Select(e => e.Message)));
                return;
            }

            // On success the value is taken as non-null; IsUpdateAvailable follows IsNewer, so
            // Download stays disabled when up to date.
            _info = result.Value!;
            LatestVersion = _info.LatestVersion;
            CurrentVersion = _info.CurrentVersion;
            ReleaseNotesUrl = _info.ReleaseNotesUrl;
            PackageSize = _info.Size;
            IsUpdateAvailable = _info.IsNewer;
            StatusLine = _info.IsNewer
                ? string.Format(Strings.Update_Available_Format, _info.LatestVersion)
                : Strings.Update_UpToDate;
        }
        catch (Exception ex)
        {
            StatusLine = string.Format(Strings.Update_CheckFailed_Format, ex.Message);
        }
        finally
        {
            IsBusy = false;
            _cts?.Dispose();
            _cts = null;
        }
    }

    private async Task DownloadAsync()
    {
        // Download needs a prior successful check, since it works from the stored UpdateInfoDto.
        if (_service is null || _info is null)
        {
            StatusLine = Strings.Update_RunCheckFirst;
            return;
        }

        IsBusy = true;
        _cts = new CancellationTokenSource();
        try
        {
            var result = await _service.DownloadAsync(_info, _cts.Token);
            if (!result.IsSuccess)
            {
                StatusLine = string.Format(Strings.Update_DownloadFailed_Format, string.Join("; ", result.Errors.Select(e => e.Message)));
                return;
            }

            _package = result.Value!;
            // Install is only enabled once a package exists from this dialog session.
            IsReadyToInstall = true;
            StatusLine = Strings.Update_DownloadDone;
        }
        catch (OperationCanceledException)
        {
            StatusLine = Strings.Update_DownloadCancelled;
        }
        catch (Exception ex)
        {
            StatusLine = string.Format(Strings.Update_DownloadFailed_Format, ex.Message);
        }
        finally
        {
            IsBusy = false;
            _cts?.Dispose();
            _cts = null;
        }
    }

    private async Task InstallAsync()
    {
        if (_service is null || _package is null)
        {
            StatusLine = Strings.Update_DownloadFirst;
            return;
        }

        IsBusy = true;
        try
        {
            // No token is passed, so installing cannot be cancelled and the Cancel button has no
            // effect here.
            var result = await _service.ApplyAsync(_package);
            if (!result.IsSuccess)
            {
                StatusLine = string.Format(Strings.Update_InstallFailed_Format, string.Join("; ", result.Errors.Select(e => e.Message)));
                return;
            }

            StatusLine = Strings.Update_InstallLaunched;
        }
        catch (Exception ex)
        {
            StatusLine = string.Format(Strings.Update_InstallFailed_Format, ex.Message);
        }
        finally
        {
            IsBusy = false;
        }
    }

    private void Cancel()
    {
        // The field is copied first because the finally block of a running operation may null it
        // at the same time.
        var cts = _cts;
        try
        {
            cts?.Cancel();
        }
        catch
        {
            // CTS disposed race-safe — CTS wird im finally geleert, ein zweiter
            // Klick kann zwischen IsBusy-Check und Cancel() den Wert stale sehen.
        }
        StatusLine = Strings.Update_Cancelling;
    }

    /// <summary>
    /// The handler sets properties directly; the thread it runs on is decided by the service
    /// raising Progress.
    /// </summary>
    private void OnProgress(object? sender, UpdateProgressEventArgs e)
    {
        CurrentStep = e.Step;
        ProgressPercent = e.Percent;
        // Empty progress messages keep the previous status line.
        if (!string.IsNullOrWhiteSpace(e.Message))
        {
            StatusLine = e.Message;
        }
    }

    private void RaiseAllCanExecuteChanged()
    {
        (CheckCommand as RelayCommand)?.RaiseCanExecuteChanged();
        (DownloadCommand as RelayCommand)?.RaiseCanExecuteChanged();
        (InstallCommand as RelayCommand)?.RaiseCanExecuteChanged();
        (CancelCommand as RelayCommand)?.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Unsubscribing matters because the service may outlive the dialog and would otherwise keep
    /// this view-model reachable.
    /// </summary>
    public void Dispose()
    {
        if (_service is not null)
        {
            _service.Progress -= OnProgress;
        }
        _cts?.Dispose();
    }
}
