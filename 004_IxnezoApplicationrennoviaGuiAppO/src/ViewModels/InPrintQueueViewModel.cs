/*
 * Drives the in-print-queue screen. It loads queued items off the UI thread into a master list and
 * projects a filtered, newest-first view of that list into Rows. It also tracks how many rows are
 * ticked and turns a selection into status changes sent through the sync service. RefreshAsync is
 * the single reload path, and both marking and syncing end by calling it, which rebuilds every row
 * object and so clears every selection. IsBusy disables the async commands while a load, mark or
 * sync is running, and each load reads the repositories inside its own short-lived DI scope.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

/// <summary>
/// In-Print Queue. Lists staged items (latest WriteQueue row at status = InPrint), filtered by
/// SearchText.
///
/// Two action buttons in the footer mark the selected items DonePrint or SkipPrint.
/// Both go through IPrintStatusSyncService.Enqueue + DrainAsync. After drain, the list is
/// reloaded, so marked rows drop out of the InPrint view.
///
/// A "Sync" button retries any pending Server-write rows via the same DrainAsync entry point.
/// </summary>
public class InPrintQueueViewModel : BaseViewModel
{
    // ---------------------------------------
    // Wiring (services come from the host's DI container via IServiceScopeFactory).
    // ---------------------------------------

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly MainWindowViewModel  _shell;
    private readonly IPrintStatusSyncService _statusSync;
    private readonly ILogger<InPrintQueueViewModel>? _logger;

    // ---------------------------------------
    // List state
    // ---------------------------------------

    public ObservableCollection<InPrintQueueRowViewModel> Rows { get; } = new();
    /// <summary>
    /// Master list of every loaded row. Rows is always rebuilt from it, so rows hidden by the
    /// search text stay here and reappear when the filter changes.
    /// </summary>
    private readonly System.Collections.Generic.List<InPrintQueueRowViewModel> _all = new();

    /// <summary>
    /// Setting this re-runs ApplyFilter at once, but only when the text actually changed.
    /// </summary>
    private string _searchText = string.Empty;
    public string SearchText
    {
        get => _searchText;
        set
        {
            if (this.SetProperty(ref _searchText, value))
                ApplyFilter();
        }
    }

    private int _selectedCount;
    /// <summary>
    /// The setter is private because the value comes only from RecomputeSelection; each change also
    /// re-announces SelectionSummary and HasSelection.
    /// </summary>
    public int SelectedCount
    {
        get => _selectedCount;
        private set
        {
            if (this.SetProperty(ref _selectedCount, value))
            {
                OnPropertyChanged(nameof(SelectionSummary));
                OnPropertyChanged(nameof(HasSelection));
            }
        }
    }

    public bool HasSelection => SelectedCount > 0;

    /// <summary>
    /// The second argument is Rows.Count, the number of visible rows, while SelectedCount counts
    /// ticked rows across all loaded rows.
    /// </summary>
    public string SelectionSummary =>
        string.Format(Strings.Wizard_SelectionSummary_Format, SelectedCount, Rows.Count);

    private string _statusMessage = string.Empty;
    public string StatusMessage
    {
        get => _statusMessage;
        private set => this.SetProperty(ref _statusMessage, value);
    }

    private bool _isBusy;
    public bool IsBusy
    {
        get => _isBusy;
        private set
        {
            // Changing IsBusy re-evaluates CanExecute on the four async commands whose predicates
            // read !IsBusy. Select All, Deselect All and Back have no such predicate.
            if (this.SetProperty(ref _isBusy, value))
            {
                (RefreshCommand   as AsyncRelayCommand)?.RaiseCanExecuteChanged();
                (MarkDoneCommand  as AsyncRelayCommand)?.RaiseCanExecuteChanged();
                (MarkSkipCommand  as AsyncRelayCommand)?.RaiseCanExecuteChanged();
                (SyncCommand      as AsyncRelayCommand)?.RaiseCanExecuteChanged();
            }
        }
    }

    // ---------------------------------------
    // Commands
    // ---------------------------------------

    public ICommand RefreshCommand     { get; }
    public ICommand SelectAllCommand   { get; }
    public ICommand DeselectAllCommand { get; }
    public ICommand MarkDoneCommand    { get; }
    public ICommand MarkSkipCommand    { get; }
    public ICommand SyncCommand        { get; }
    public ICommand BackCommand        { get; }

    // ---------------------------------------
    // Ctor
    // ---------------------------------------

    public InPrintQueueViewModel(IServiceScopeFactory scopeFactory, MainWindowViewModel shell, IPrintStatusSyncService statusSync, ILogger<InPrintQueueViewModel>? logger = null)
    {
        _scopeFactory = scopeFactory  ?? throw new ArgumentNullException(nameof(scopeFactory));
        _shell        = shell         ?? throw new ArgumentNullException(nameof(shell));
        _statusSync   = statusSync    ?? throw new ArgumentNullException(nameof(statusSync));
        _logger       = logger;

        // Refresh, mark and sync share the !IsBusy predicate, so all three are disabled while any
        // one of them runs; the selection commands stay enabled.
        RefreshCommand    = new AsyncRelayCommand(RefreshAsync, () => !IsBusy);
        SelectAllCommand  = new RelayCommand(() => SetAll(true));
        DeselectAllCommand= new RelayCommand(() => SetAll(false));
        // The second argument is a source label passed along with each enqueued change.
        MarkDoneCommand   = new AsyncRelayCommand(() => MarkAsync(PrintStatusEnum.DonePrint, "MarkDone"),   () => !IsBusy);
        MarkSkipCommand   = new AsyncRelayCommand(() => MarkAsync(PrintStatusEnum.SkipPrint, "MarkSkip"),   () => !IsBusy);
        SyncCommand       = new AsyncRelayCommand(SyncAsync,                                                () => !IsBusy);
        BackCommand       = new AsyncRelayCommand(() => _shell.ShowHomeAsync());
    }

    /// <summary>
    /// Called when the page is shown, so every visit reloads from the database.
    /// </summary>
    public Task OnEnterAsync() => RefreshAsync();

    // ---------------------------------------
    // List loading
    // The list is built from WriteQueue (latest row per OrderItem at Status=InPrint) joined
    // with OrderItem + Order + ProductCategory for display.
    // ---------------------------------------

    private async Task RefreshAsync()
    {
        IsBusy = true;
        try
        {
            // The database work runs on a thread-pool thread into a list of its own. The master
            // list and Rows are then replaced after the await, back on the context RefreshAsync
            // was awaited from, so a search or a tick meanwhile never meets a half-filled list.
            var loaded = await Task.Run(LoadFromDb);
            _all.Clear();
            _all.AddRange(loaded);
            ApplyFilter();
        }
        finally
        {
            IsBusy = false;
        }
    }

    private System.Collections.Generic.List<InPrintQueueRowViewModel> LoadFromDb()
    {
        // Each load builds a new list that replaces the master list wholesale, so earlier row
        // objects and their selection flags are dropped.
        var loaded = new System.Collections.Generic.List<InPrintQueueRowViewModel>();
        // The scope and the repositories resolved from it are disposed when the method returns.
        using var scope = _scopeFactory.CreateScope();
        var queueRepo    = scope.ServiceProvider.GetRequiredService<IPrintStatusWriteQueueRepository>();
        var orderRepo    = scope.ServiceProvider.GetRequiredService<IOrderRepository>();
        var orderItemRepo= scope.ServiceProvider.GetRequiredService<IOrderItemRepository>();
        var catRepo      = scope.ServiceProvider.GetRequiredService<IProductCategoryRepository>();

        // Returns only the items whose latest queue row has status InPrint.
        var latest = queueRepo.GetLatestByItemForStatus(PrintStatusEnum.InPrint);
        foreach (var row in latest)
        {
            var orderItem = orderItemRepo.Get(row.OrderItemId);
            // Queue rows for which the item lookup returns null are skipped entirely.
            if (orderItem is null) continue;

            // Order and category are optional. A missing one leaves OrderNumber or CategoryName
            // empty, so the row still appears but cannot match the search on that field.
            var order   = (orderItem.OrderId.HasValue) ? orderRepo.Get(orderItem.OrderId.Value) : null;
            string category = string.Empty;
            if (orderItem.ProductCategoryId.HasValue)
            {
                var c = catRepo.Get(orderItem.ProductCategoryId.Value);
                if (c is not null) category = c.Name;
            }

            // Variant is taken from the item's Code, and StagedAt from the queue row's Enqueued
            // time, which ApplyFilter sorts by.
            loaded.Add(new InPrintQueueRowViewModel
            {
                QueueRowId    = row.Id,
                OrderItemId   = row.OrderItemId,
                OrderWpId     = row.OrderWpId,
                ItemWpId      = row.ItemWpId,
                OrderNumber   = order?.OrderNumber ?? string.Empty,
                ProductName   = orderItem.Name,
                Variant       = orderItem.Code,
                CategoryName  = category,
                StagedAt      = row.Enqueued
            });
        }

        // Wire selection-changed forwarding on every row.
        foreach (var r in loaded) r.PropertyChanged += OnRowPropertyChanged;
        return loaded;
    }

    private void ApplyFilter()
    {
        // The list is sorted newest-first before filtering. The query is lazy and only runs when
        // Rows is refilled below.
        System.Collections.Generic.IEnumerable<InPrintQueueRowViewModel> query = _all.OrderByDescending(r => r.StagedAt);
        if (!string.IsNullOrWhiteSpace(_searchText))
        {
            // The search text is trimmed, and a case-insensitive match in product name, order
            // number or category keeps the row. For example, "ab" keeps a row whose ProductName is
            // "Tabloid".
            var q = _searchText.Trim();
            query = query.Where(r =>
                r.ProductName.Contains(q, StringComparison.OrdinalIgnoreCase) ||
                r.OrderNumber.Contains(q, StringComparison.OrdinalIgnoreCase) ||
                r.CategoryName.Contains(q, StringComparison.OrdinalIgnoreCase));
        }

        // Rows is cleared and refilled rather than replaced, so bindings keep the same collection
        // instance.
        Rows.Clear();
        foreach (var r in query) Rows.Add(r);
        OnPropertyChanged(nameof(SelectionSummary));
        // The count is taken over _all, so ticked rows hidden by the filter are still counted.
        RecomputeSelection();
    }

    /// <summary>
    /// This handler is attached to every loaded row, and only IsSelected changes trigger a recount.
    /// </summary>
    private void OnRowPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(InPrintQueueRowViewModel.IsSelected))
            RecomputeSelection();
    }

    /// <summary>
    /// Only visible rows are touched, so Select All leaves rows hidden by the current search as
    /// they were.
    /// </summary>
    private void SetAll(bool value)
    {
        foreach (var r in Rows) r.IsSelected = value;
    }

    private void RecomputeSelection()
    {
        SelectedCount = _all.Count(r => r.IsSelected);
    }

    // ---------------------------------------
    // Marking actions
    // For each selected row:
    //   1. Enqueue the status change through IPrintStatusSyncService.
    // Then drain the queue. After drain, refresh the list (drained rows disappear
    // because their latest status is no longer InPrint).
    // ---------------------------------------

    private async Task MarkAsync(PrintStatusEnum target, string source)
    {
        // Only rows that are both visible and ticked are marked. The list is copied because the
        // later refresh rebuilds Rows.
        var picked = Rows.Where(r => r.IsSelected).ToList();
        // When nothing is picked, only a message is shown: IsBusy never changes and no drain runs.
        if (picked.Count == 0)
        {
            StatusMessage = Strings.InPrintQueue_NoSelection;
            return;
        }

        IsBusy = true;
        try
        {
            var enqueued = 0;
            foreach (var r in picked)
            {
                // A failed Enqueue is not retried here. It only lowers the count in the status
                // message, and the loop carries on with the remaining rows.
                var res = _statusSync.Enqueue(r.OrderItemId, r.OrderWpId, r.ItemWpId, target, source);
                if (res.IsSuccess) enqueued++;
            }

            // The drain runs once after all enqueues, even when none succeeded. The message below
            // counts successful enqueues, and the drain's own result is not used.
            await _statusSync.DrainAsync();
            StatusMessage = string.Format(Strings.InPrintQueue_Marked_Format, enqueued, target);
            // Reloading rebuilds every row, which also drops the selections that were just acted
            // on.
            await RefreshAsync();
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async Task SyncAsync()
    {
        IsBusy = true;
        try
        {
            var res = await _statusSync.DrainAsync();
            // The report is used only when the call succeeded and carried a value. The message
            // then shows the drained count, the retries still pending and the number of failures.
            if (res.IsSuccess && res.Value is { } report)
            {
                StatusMessage = string.Format(Strings.InPrintQueue_SyncDone_Format,
                    report.Drained, report.RetriesPending, report.Failed.Count);
            }
            else
            {
                // Only the first error's message is shown; when no errors are listed, a fixed
                // fallback text is used.
                var firstError = res.Errors.FirstOrDefault()?.Message ?? "unknown error";
                StatusMessage = string.Format(Strings.InPrintQueue_SyncError_Format, firstError);
            }

            // The list is reloaded whether the drain succeeded or not.
            await RefreshAsync();
        }
        finally
        {
            IsBusy = false;
        }
    }
}
