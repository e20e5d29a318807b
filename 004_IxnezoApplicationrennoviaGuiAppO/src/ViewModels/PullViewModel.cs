using Avalonia.Threading;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

/// <summary>
/// ViewModel for the Pull confirmation/progress/done screen.
/// Lets the operator pull categories and orders and shows the last sync status.
/// Subscribes to the pull service's progress events and marshals them onto the UI thread.
/// </summary>
public class PullViewModel : BaseViewModel
{
    private readonly IOrderPrintPullService _pullService;
    private readonly MainWindowViewModel _shell;
    private readonly ILogger<PullViewModel>? _logger;
    private CancellationTokenSource? _cts;

    // ===== INotifyPropertyChanged backing fields =====
    private bool _isRunning;
    private int _progressPercent;
    private bool _forceFullPull;
    private string _currentStep = string.Empty;
    private string _lastCategoriesSynced = string.Empty;
    private string _lastOrdersSynced = string.Empty;
    private string _lastRunFinished = string.Empty;
    private string _lastReport = string.Empty;
    private string _lastError = string.Empty;

    public PullViewModel(IOrderPrintPullService pullService, MainWindowViewModel shell, ILogger<PullViewModel>? logger = null)
    {
        // The Progress subscription below is never removed, so the service keeps this view model
        // alive for as long as the service lives.
        _pullService = pullService ?? throw new ArgumentNullException(nameof(pullService));
        _shell = shell ?? throw new ArgumentNullException(nameof(shell));
        _logger = logger;

        _pullService.Progress += OnProgress;

        PullNowCommand = new AsyncRelayCommand(
            async () => await PullNowAsync(),
            () => !IsRunning);
        // Navigates to home through the shell; it is not blocked while a pull is running.
        DoneCommand = new AsyncRelayCommand(() => _shell.ShowHomeAsync());

        // Loads the last-sync dates at construction so the screen shows them before any pull.
        RefreshStatus();
    }

    // ===== Bindable properties =====

    public bool IsRunning
    {
        get => _isRunning;
        private set
        {
            // PullNowCommand's CanExecute reads IsRunning, so the button state has to be
            // re-queried on every change.
            if (SetProperty(ref _isRunning, value))
                (PullNowCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
        }
    }

    public string CurrentStep
    {
        get => _currentStep;
        private set => SetProperty(ref _currentStep, value);
    }

    public int ProgressPercent
    {
        get => _progressPercent;
        private set => SetProperty(ref _progressPercent, value);
    }

    public string LastCategoriesSynced
    {
        get => _lastCategoriesSynced;
        private set => SetProperty(ref _lastCategoriesSynced, value);
    }

    public string LastOrdersSynced
    {
        get => _lastOrdersSynced;
        private set => SetProperty(ref _lastOrdersSynced, value);
    }

    public string LastRunFinished
    {
        get => _lastRunFinished;
        private set => SetProperty(ref _lastRunFinished, value);
    }

    public string LastReport
    {
        get => _lastReport;
        private set => SetProperty(ref _lastReport, value);
    }

    public string LastError
    {
        get => _lastError;
        private set => SetProperty(ref _lastError, value);
    }

    /// <summary>
    /// Derived from _lastError with no notification of its own, so each place that changes
    /// LastError has to raise HasLastError itself.
    /// </summary>
    public bool HasLastError => !string.IsNullOrWhiteSpace(_lastError);

    public bool ForceFullPull
    {
        get => _forceFullPull;
        set => SetProperty(ref _forceFullPull, value);
    }

    // ===== Commands =====

    public ICommand PullNowCommand { get; }
    public ICommand DoneCommand { get; }

    // ===== Behaviors =====

    private async Task PullNowAsync()
    {
        // A second guard on top of the command's CanExecute, in case the method is reached by
        // another path.
        if (IsRunning) return;

        IsRunning = true;
        LastError = string.Empty;
        OnPropertyChanged(nameof(HasLastError));

        // Cancels any earlier token source before replacing it; the old one is not disposed.
        _cts?.Cancel();
        _cts = new CancellationTokenSource();

        try
        {
            var result = await _pullService.PullAsync(ForceFullPull, _cts.Token);

            if (result.IsSuccess && result.Value is { } report)
            {
                LastReport = string.Format(
                    Strings.Pull_Report_Format,
                    report.CategoriesPulled,
                    report.TreeNodesLinked,
                    report.OrdersPulled,
                    report.OrderItemsPulled);
            }
            else
            {
                // Only the first error is shown; an unsuccessful result with no errors shows
                // "unknown error".
                var msg = result.Errors.FirstOrDefault()?.Message ?? "unknown error";
                LastError = string.Format(Strings.Pull_Error_Format, msg);
                _logger?.LogWarning("Pull failed: {Message}", msg);
            }
        }
        catch (Exception ex)
        {
            LastError = string.Format(Strings.Pull_Error_Format, ex.Message);
            _logger?.LogError(ex, "Pull threw unexpectedly");
        }
        finally
        {
            IsRunning = false;
            OnPropertyChanged(nameof(HasLastError));
            // Runs after IsRunning is set to false, so the step text and percent are also cleared.
            RefreshStatus();
        }
    }

    private void OnProgress(object? sender, OrderPrintPullProgressEventArgs e)
    {
        // Progress fires from whatever thread the pull service runs on — marshal to UI.
        Dispatcher.UIThread.Post(() =>
        {
            // Posted callbacks can run after the pull has finished, so a late update may overwrite
            // the reset done by RefreshStatus.
            CurrentStep = e.Step;
            ProgressPercent = e.OverallPercent;
        });
    }

    public void RefreshStatus()
    {
        var status = _pullService.GetStatus();
        LastCategoriesSynced = FormatDate(status.LastCategoriesSynced);
        LastOrdersSynced = FormatDate(status.LastOrdersSynced);
        LastRunFinished = FormatDate(status.LastRunFinished);

        // While a pull is running, the live progress is kept instead of being cleared.
        if (!IsRunning)
        {
            CurrentStep = string.Empty;
            ProgressPercent = 0;
        }
    }

    /// <summary>
    /// Stored times are converted to local time for display; null shows the "never synced" text.
    /// </summary>
    private static string FormatDate(DateTime? dt) =>
        dt.HasValue
            ? dt.Value.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss")
            : Strings.Pull_NeverSynced;
}
