using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;

/// <summary>
/// Wizard step that lists the items of the chosen orders, filters them by search text and records
/// which item ids are selected when the user leaves the step.
/// </summary>
public class Step2SelectItemsViewModel : BaseViewModel, IWizardStep
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly WizardState _wizardState;
    /// <summary>
    /// Holds every loaded row whatever the search; Items is only the filtered view, so counts and
    /// the saved selection come from this list.
    /// </summary>
    private readonly List<OrderItemRowViewModel> _all = new();

    public Step2SelectItemsViewModel(IServiceScopeFactory scopeFactory, WizardState wizardState)
    {
        _scopeFactory = scopeFactory ?? throw new ArgumentNullException(nameof(scopeFactory));
        _wizardState = wizardState ?? throw new ArgumentNullException(nameof(wizardState));
        SelectAllCommand = new RelayCommand(() => SetAll(true));
        DeselectAllCommand = new RelayCommand(() => SetAll(false));
    }

    public string Title => Resources.Strings.Wizard_Step2_Title;
    public bool CanGoBack => true;

    public string SearchText
    {
        get => _searchText;
        set
        {
            // Rebuilds the visible list only when the text really changed, which also refreshes
            // the selection counts.
            if (SetProperty(ref _searchText, value)) { ApplySearch(); }
        }
    }
    private string _searchText = string.Empty;

    public ObservableCollection<OrderItemRowViewModel> Items { get; } = new();

    /// <summary>
    /// Counts over the full list, so a search that hides every selected row does not block Next,
    /// since the selection is still kept.
    /// </summary>
    public bool CanGoNext
        => _all.Any(i => i.IsSelected);

    public int SelectedItemCount
    {
        get => _selectedItemCount;
        private set => SetProperty(ref _selectedItemCount, value);
    }
    private int _selectedItemCount;

    public string SelectionSummary =>
        string.Format(
            Resources.Strings.Wizard_SelectionSummary_Format,
            SelectedItemCount,
            Items.Count);

    /// <summary>
    /// Per-status breakdown of all loaded rows. Uses the unfiltered list so the user
    /// sees totals across the whole loaded order set, not just the current search.
    /// </summary>
    public string StatusSummary
    {
        get
        {
            int pending = _all.Count(r => r.PrintStatus == PrintStatusEnum.PendingPrint);
            int error = _all.Count(r => r.PrintStatus == PrintStatusEnum.Error);
            int notQueued = _all.Count(r => r.PrintStatus == PrintStatusEnum.NotQueued);
            int skipped = _all.Count(r => r.PrintStatus == PrintStatusEnum.SkipPrint);
            return string.Format(
                Resources.Strings.Wizard_Step2_StatusSummary_Format,
                pending, error, notQueued, skipped);
        }
    }

    public ICommand SelectAllCommand { get; }
    public ICommand DeselectAllCommand { get; }

    public Task OnEnterAsync()
    {
        Load();
        return Task.CompletedTask;
    }

    public Task<bool> OnLeaveAsync()
    {
        _wizardState.SelectedItemIds.Clear();
        // Saves selected rows from the full list, so rows hidden by the current search keep their
        // selection.
        _wizardState.SelectedItemIds.AddRange(_all.Where(i => i.IsSelected).Select(i => i.Id));
        return Task.FromResult(true);
    }

    private void Load()
    {
        // Every entry rebuilds the rows from the repositories, so rows loaded on an earlier entry
        // are dropped and their states come only from the saved ids.
        _all.Clear();
        Items.Clear();
        // With no orders chosen the step stays empty and Next is blocked.
        if (_wizardState.SelectedOrderIds.Count == 0) { return; }

        // The repositories live only for this load; the scope is disposed when the method returns.
        using var scope = _scopeFactory.CreateScope();
        var orderRepo = scope.ServiceProvider.GetRequiredService<IOrderRepository>();
        var itemRepo = scope.ServiceProvider.GetRequiredService<IOrderItemRepository>();
        var catRepo = scope.ServiceProvider.GetRequiredService<IProductCategoryRepository>();

        // Preserve previously-selected item ids across re-entry to this step.
        var previouslySelected = _wizardState.SelectedItemIds.ToHashSet();

        foreach (var orderId in _wizardState.SelectedOrderIds)
        {
            var order = orderRepo.Get(orderId);
            // Orders that no longer resolve are skipped silently rather than failing the step.
            if (order == null) { continue; }

            // Archived items are left out of this step.
            var items = itemRepo.GetByOrder(orderId, false).ToList();
            foreach (var it in items)
            {
                string category = string.Empty;
                if (it.ProductCategoryId.HasValue)
                {
                    var cat = catRepo.Get(it.ProductCategoryId.Value);
                    if (cat != null) { category = cat.Name; }
                }

                _all.Add(new OrderItemRowViewModel
                {
                    Id = it.Id,
                    OrderId = orderId,
                    OrderNumber = order.OrderNumber,
                    ProductName = it.Name,
                    Variant = it.Code,
                    Sku = it.SKU ?? string.Empty,
                    CategoryName = category,
                    PrintStatus = it.PrintStatus,
                    IsSelected = previouslySelected.Count == 0 || previouslySelected.Contains(it.Id)
                });
            }
        }

        foreach (var row in _all)
        {
            // Subscriptions are made after IsSelected is initialised, so the initial values raise
            // no recount per row.
            row.PropertyChanged += OnRowPropertyChanged;
        }
        ApplySearch();
    }

    private void ApplySearch()
    {
        IEnumerable<OrderItemRowViewModel> source = _all;
        if (!string.IsNullOrWhiteSpace(_searchText))
        {
            // Trimmed so leading or trailing spaces do not stop a match; all four fields are
            // compared case-insensitively.
            var q = _searchText.Trim();
            source = _all.Where(r =>
                r.ProductName.Contains(q, StringComparison.OrdinalIgnoreCase)
                || r.OrderNumber.Contains(q, StringComparison.OrdinalIgnoreCase)
                || r.Sku.Contains(q, StringComparison.OrdinalIgnoreCase)
                || r.CategoryName.Contains(q, StringComparison.OrdinalIgnoreCase));
        }

        Items.Clear();
        foreach (var row in source)
        {
            Items.Add(row);
        }
        RecomputeSelection();
    }

    private void OnRowPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(OrderItemRowViewModel.IsSelected))
        {
            RecomputeSelection();
        }
    }

    private void SetAll(bool value)
    {
        // Only visible rows change, so select-all under a search leaves hidden rows as they were.
        foreach (var row in Items)
        {
            row.IsSelected = value;
        }
    }

    private void RecomputeSelection()
    {
        // Counts over the full list, so the summary can show more selected items than visible
        // rows.
        SelectedItemCount = _all.Count(i => i.IsSelected);
        OnPropertyChanged(nameof(CanGoNext));
        OnPropertyChanged(nameof(SelectionSummary));
        OnPropertyChanged(nameof(StatusSummary));
    }
}
