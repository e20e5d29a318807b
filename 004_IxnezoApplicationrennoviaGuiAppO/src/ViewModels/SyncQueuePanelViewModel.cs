using System.Collections.ObjectModel;
using System.Windows.Input;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Common.Integration.Mappings;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;
using Strings = Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources.Strings;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

/// <summary>
/// View-Model der Daemon-Sync-Queue-Liste. Drain-Cycle ist im Common
/// (<see cref="IPrintStatusSyncService"/>) — der Drain-Knopf ruft
/// <c>DrainAsync</c> auf, die VM hält selber keine Queue-Logik.
///
/// Liste filtert nach <see cref="PrintStatusWriteQueueState.Pending"/> und
/// <see cref="PrintStatusWriteQueueState.Failed"/> — Succeeded + Cancelled
/// sind nicht in der UI relevant.
/// </summary>
public class SyncQueuePanelViewModel : BaseViewModel
{
    /// <summary>
    /// Scopes are created per load so each refresh gets fresh repository instances instead of
    /// holding one context for the panel's lifetime.
    /// </summary>
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IPrintStatusSyncService _statusSync;
    private readonly MainWindowViewModel _shell;
    private readonly ILogger<SyncQueuePanelViewModel>? _logger;

    private string _filter = string.Empty;
    private int _pending;
    private int _failed;
    private string _statusMessage = string.Empty;
    private bool _isBusy;

    public SyncQueuePanelViewModel(IServiceScopeFactory scopeFactory,
                                   IPrintStatusSyncService statusSync,
                                   MainWindowViewModel shell,
                                   ILogger<SyncQueuePanelViewModel>? logger = null)
    {
        _scopeFactory = scopeFactory ?? throw new ArgumentNullException(nameof(scopeFactory));
        _statusSync = statusSync ?? throw new ArgumentNullException(nameof(statusSync));
        _shell = shell ?? throw new ArgumentNullException(nameof(shell));
        _logger = logger;

        // All three commands share IsBusy, so a drain, retry and refresh never overlap; the IsBusy
        // setter re-raises CanExecute for each.
        DrainCommand = new AsyncRelayCommand(DrainAsync, () => !IsBusy);
        RetryCommand = new AsyncRelayCommand<SyncQueueRowViewModel?>(RetryAsync, _ => !IsBusy);
        RefreshCommand = new AsyncRelayCommand(RefreshAsync, () => !IsBusy);
    }

    public ObservableCollection<SyncQueueRowViewModel> Rows { get; } = new();
    public ObservableCollection<SyncQueueRowViewModel> FilteredRows { get; } = new();

    public string Filter
    {
        get => _filter;
        // Null is normalized to an empty string so ApplyFilter and the wildcard match always get a
        // non-null pattern.
        set { if (SetProperty(ref _filter, value ?? string.Empty)) ApplyFilter(); }
    }

    public string Summary => string.Format(Strings.SyncPanel_Summary_Format, PendingCount, FailedCount);

    public int PendingCount
    {
        get => _pending;
        // Summary is computed from both counts, so each count setter has to announce it; dropping
        // this leaves the summary text stale.
        private set { SetProperty(ref _pending, value); OnPropertyChanged(nameof(Summary)); }
    }

    public int FailedCount
    {
        get => _failed;
        private set { SetProperty(ref _failed, value); OnPropertyChanged(nameof(Summary)); }
    }

    public string StatusMessage
    {
        get => _statusMessage;
        private set => SetProperty(ref _statusMessage, value);
    }

    public bool IsBusy
    {
        get => _isBusy;
        private set
        {
            if (SetProperty(ref _isBusy, value))
            {
                (DrainCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
                (RetryCommand as AsyncRelayCommand<SyncQueueRowViewModel?>)?.RaiseCanExecuteChanged();
                (RefreshCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
            }
        }
    }

    public ICommand DrainCommand { get; }
    public ICommand RetryCommand { get; }
    public ICommand RefreshCommand { get; }

    /// <summary>Beim Modal-Open: Liste aus DB laden.</summary>
    public Task OnOpenedAsync() => RefreshAsync();

    private async Task RefreshAsync()
    {
        IsBusy = true;
        try
        {
            // LoadFromDb fills the bound Rows and sets the counts, so it runs on the UI thread.
            await Dispatcher.UIThread.InvokeAsync(LoadFromDb);
        }
        finally
        {
            IsBusy = false;
        }
    }

    private void LoadFromDb()
    {
        var pending = new List<IPrintStatusWriteQueueRow>();
        var failed = new List<IPrintStatusWriteQueueRow>();

        using (var scope = _scopeFactory.CreateScope())
        {
            var queue = scope.ServiceProvider.GetRequiredService<IPrintStatusWriteQueueRepository>();
            var orderRepo = scope.ServiceProvider.GetRequiredService<IOrderRepository>();
            var itemRepo = scope.ServiceProvider.GetRequiredService<IOrderItemRepository>();

            // Pending + Failed separat ziehen — beide haben FIFO-Reihenfolge.
            pending.AddRange(queue.GetByState(PrintStatusWriteQueueState.Pending, 100));
            // Each state is capped at 100 rows, so PendingCount and FailedCount show at most 100
            // each, not the true queue size.
            failed.AddRange(queue.GetByState(PrintStatusWriteQueueState.Failed, 100));

            var rows = pending
                .Concat(failed)
                .OrderBy(r => r.State == PrintStatusWriteQueueState.Failed ? 0 : 1) // Failed oben
                .ThenBy(r => r.Enqueued)
                .Select(r =>
                {
                    // OrderNumber zur UI-Liste — ueber Repos nachgeladen.
                    // Fallback String.Empty.
                    var item = itemRepo.Get(r.OrderItemId);
                    // A missing item or an item without an OrderId gives a null order, and the row
                    // then shows an empty OrderNumber instead of failing.
                    var order = item?.OrderId != null ? orderRepo.Get(item.OrderId.Value) : null;
                    return new SyncQueueRowViewModel
                    {
                        QueueRowId = r.Id,
                        OrderItemId = r.OrderItemId,
                        OrderNumber = order?.OrderNumber ?? string.Empty,
                        Target = PrintStatusMapper.ToWire(r.TargetStatus),
                        Source = r.Source,
                        Attempts = r.Attempts,
                        LastError = r.LastError,
                        Enqueued = r.Enqueued,
                        State = r.State
                    };
                })
                .ToList();

            // Rows is rebuilt completely each load, so row view-models never carry state between
            // refreshes.
            Rows.Clear();
            foreach (var vm in rows) Rows.Add(vm);
        }

        // Counts come from the fetched lists, not from Rows, so a filter never changes them.
        PendingCount = pending.Count;
        FailedCount = failed.Count;
        ApplyFilter();
    }

    private void ApplyFilter()
    {
        FilteredRows.Clear();
        foreach (var row in Rows)
        {
            // Fields are joined with " | " so one pattern can match any column; a null LastError
            // counts as empty text.
            if (WildcardMatcher.IsMatch(
                    $"{row.OrderNumber} | {row.Target} | {row.Source} | {row.LastError ?? string.Empty}",
                    _filter))
                FilteredRows.Add(row);
        }
    }

    private async Task DrainAsync()
    {
        IsBusy = true;
        try
        {
            // At most 50 entries are drained per click.
            var result = await _statusSync.DrainAsync(50);
            if (result.IsSuccess && result.Value is { } report)
            {
                StatusMessage = string.Format(
                    Strings.SyncPanel_Drain_Done_Format,
                    report.Drained, report.RetriesPending, report.Failed.Count);
            }
            else
            {
                // Only the first error is shown; with no errors at all the fallback text is used.
                var first = result.Errors.FirstOrDefault()?.Message ?? "unknown error";
                StatusMessage = string.Format(Strings.SyncPanel_Drain_Error_Format, first);
            }

            // Shell-Badge nachziehen + lokale Liste refreshen.
            _shell.RefreshSyncBadge();
            // Runs synchronously here, unlike RefreshAsync, because the busy flag is already held.
            LoadFromDb();
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async Task RetryAsync(SyncQueueRowViewModel? row)
    {
        if (row is null) return;
        IsBusy = true;
        try
        {
            // A failed reset only sets the message; the drain round and reload below still run.
            var resetResult = _statusSync.Retry(row.QueueRowId);
            if (!resetResult.IsSuccess)
            {
                StatusMessage = resetResult.Errors.FirstOrDefault()?.Message ?? "retry failed";
            }
            // Auch gleich eine Drain-Runde triggern, damit der Eintrag direkt mit
            // erneuter User-Aktion versucht wird - der User hat "Erneut" geklickt.
            await _statusSync.DrainAsync(50);
            _shell.RefreshSyncBadge();
            LoadFromDb();
        }
        finally
        {
            IsBusy = false;
        }
    }
}

/// <summary>Single-Row-Anzeige in <see cref="SyncQueuePanelViewModel"/>.</summary>
public class SyncQueueRowViewModel : BaseViewModel
{
    public long QueueRowId { get; set; }
    public long OrderItemId { get; set; }
    public string OrderNumber { get; set; } = string.Empty;
    public string Target { get; set; } = string.Empty;
    public string Source { get; set; } = string.Empty;
    public int Attempts { get; set; }
    public string? LastError { get; set; }
    public DateTime Enqueued { get; set; }
    public PrintStatusWriteQueueState State { get; set; }

    public bool IsFailed => State == PrintStatusWriteQueueState.Failed;

    /// <summary>UI-Label passend zu <see cref="PrintStatusWriteQueueState"/>.</summary>
    public string StateLabel => State switch
    {
        PrintStatusWriteQueueState.Pending => Strings.SyncState_Pending,
        PrintStatusWriteQueueState.InFlight => Strings.SyncState_InFlight,
        PrintStatusWriteQueueState.Succeeded => Strings.SyncState_Succeeded,
        PrintStatusWriteQueueState.Failed => Strings.SyncState_Failed,
        PrintStatusWriteQueueState.Cancelled => Strings.SyncState_Cancelled,
        _ => State.ToString()
    };
}
