using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Extensions.DependencyInjection;

using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductAttributes;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;

/// <summary>
/// "Step 1 — Select orders" wizard page.
///
/// Loads WP-sourced orders (Status = Processing) that fall inside the selected
/// date window (by default the last seven days up to today). Categories
/// are loaded with their tree depth so the list reads as a hierarchy via
/// indent. Optional category filter runs the reverse walk (rows carrying any
/// item in the selected category or any descendant); picked attribute/term
/// pairs keep only orders with an item whose variant carries every picked term.
/// </summary>
public class Step1SelectOrdersViewModel : BaseViewModel, IWizardStep
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly WizardState _wizardState;
    private readonly OrderPrintToolOption _option;
    private readonly IShopSyncClient _shop;

    public Step1SelectOrdersViewModel(
        IServiceScopeFactory scopeFactory,
        WizardState wizardState,
        OrderPrintToolOption option,
        IShopSyncClient shop)
    {
        _scopeFactory = scopeFactory ?? throw new ArgumentNullException(nameof(scopeFactory));
        _wizardState = wizardState ?? throw new ArgumentNullException(nameof(wizardState));
        _option = option ?? throw new ArgumentNullException(nameof(option));
        _shop = shop ?? throw new ArgumentNullException(nameof(shop));

        SelectAllCommand = new RelayCommand(() => SetAll(true));
        DeselectAllCommand = new RelayCommand(() => SetAll(false));
        AddAttributeCommand = new RelayCommand(() => Attributes.Add(new AttributePairItem()));
        // A null parameter from the view is ignored.
        RemoveAttributeCommand = new RelayCommand<AttributePairItem>(item => { if (item != null) Attributes.Remove(item); });
        RefreshCommand = new RelayCommand(Reload);
    }

    public string Title => Strings.Wizard_Step1_Title;
    public bool CanGoBack => false;

    /// <summary>Orders in the current page (bound to the rows DataGrid).</summary>
    public ObservableCollection<OrderRowViewModel> Orders { get; } = new();

    /// <summary>All loaded categories (unfiltered). Used as the source for <see cref="FilteredCategories"/>.</summary>
    public ObservableCollection<CategoryFilterItem> Categories { get; } = new();

    /// <summary>Categories filtered by <see cref="CategorySearch"/>; this is what the multi-select list binds to.</summary>
    public ObservableCollection<CategoryFilterItem> FilteredCategories { get; } = new();

    /// <summary>Wildcard search applied to category names. Empty/null shows all.</summary>
    private string _categorySearch = string.Empty;
    public string CategorySearch
    {
        get => _categorySearch;
        set
        {
            // A null value is stored as an empty string, so the matcher never receives null.
            if (SetProperty(ref _categorySearch, value ?? string.Empty))
                ApplyCategoryFilter();
        }
    }

    public ObservableCollection<AttributePairItem> Attributes { get; } = new();

    /// <summary>
    /// All taxonomies + terms from the WP-Plugin (flattened from
    /// /wp-json/pm-shop/product-attributes). Used as the picker source for
    /// the Attributes filter; populated when wizard enters this step.
    /// </summary>
    public ObservableCollection<ProductAttributeDto> AvailableTaxonomies { get; } = new();

    private bool _isLoadingTaxonomies;
    public bool IsLoadingTaxonomies
    {
        get => _isLoadingTaxonomies;
        private set => SetProperty(ref _isLoadingTaxonomies, value);
    }

    private string? _taxonomiesError;
    public string? TaxonomiesError
    {
        get => _taxonomiesError;
        private set { if (SetProperty(ref _taxonomiesError, value)) OnPropertyChanged(nameof(HasTaxonomiesError)); }
    }
    public bool HasTaxonomiesError => !string.IsNullOrWhiteSpace(_taxonomiesError);

    private DateTimeOffset? _since = DateTimeOffset.Now.Date.AddDays(-7);
    public DateTimeOffset? Since
    {
        get => _since;
        // Each change to either bound reloads immediately; a Since later than Until simply yields
        // no rows.
        set { if (SetProperty(ref _since, value)) Reload(); }
    }

    private DateTimeOffset? _until = DateTimeOffset.Now.Date;
    public DateTimeOffset? Until
    {
        get => _until;
        set { if (SetProperty(ref _until, value)) Reload(); }
    }

    /// <summary>
    /// Evaluated on demand; RecomputeSelection raises its change notification whenever a tick
    /// changes or the rows are rebuilt.
    /// </summary>
    public bool CanGoNext => Orders.Any(o => o.IsSelected);

    private int _selectedCount;
    public int SelectedOrderCount
    {
        get => _selectedCount;
        private set => SetProperty(ref _selectedCount, value);
    }

    public string SelectionSummary => string.Format(Strings.Wizard_SelectionSummary_Format, SelectedOrderCount, Orders.Count);

    public ICommand SelectAllCommand { get; }
    public ICommand DeselectAllCommand { get; }
    public ICommand AddAttributeCommand { get; }
    public ICommand RemoveAttributeCommand { get; }
    public ICommand RefreshCommand { get; }

    public async Task OnEnterAsync()
    {
        // Categories are loaded before Reload so that category selections kept on this instance
        // still filter the rows; taxonomies come last because they are the only awaited, remote
        // call.
        LoadCategories();
        Reload();
        await LoadTaxonomiesAsync();
    }

    /// <summary>
    /// Fetches the WP-Plugin's product-attributes tree (one level) and flattens
    /// it into taxonomy + term DTOs for the picker. Cached on the instance —
    /// noop on second visit. Failure surfaces via <see cref="TaxonomiesError"/>.
    /// </summary>
    private async Task LoadTaxonomiesAsync()
    {
        // A failed or empty fetch leaves the collection empty, so the next entry to this step
        // tries again.
        if (AvailableTaxonomies.Count > 0) return;
        IsLoadingTaxonomies = true;
        TaxonomiesError = null;
        try
        {
            var response = await _shop.ProductAttributes.GetAllAsync();
            if (!response.IsSuccess)
            {
                // All error messages are shown joined into one line, separated by "; ".
                TaxonomiesError = string.Join("; ", response.Errors.Select(e => e.Message));
                return;
            }
            foreach (var t in response.Values) AvailableTaxonomies.Add(t);
        }
        catch (Exception ex)
        {
            TaxonomiesError = ex.Message;
        }
        finally
        {
            IsLoadingTaxonomies = false;
        }
    }

    public Task<bool> OnLeaveAsync()
    {
        // The shared list is replaced, not appended to, so going back and forward does not
        // duplicate ids. Returning true means leaving this step is never blocked.
        _wizardState.SelectedOrderIds.Clear();
        _wizardState.SelectedOrderIds.AddRange(
            Orders.Where(o => o.IsSelected).Select(o => o.Id));
        return Task.FromResult(true);
    }

    private void LoadCategories()
    {
        // Categories load once per instance, so categories added later show only after a new
        // instance is created.
        if (Categories.Count > 0) return; // cached on the instance

        using var scope = _scopeFactory.CreateScope();
        var catRepo = scope.ServiceProvider.GetRequiredService<IProductCategoryRepository>();
        var treeRepo = scope.ServiceProvider.GetRequiredService<IProductTreeRepository>();

        // Only the first 1000 categories and tree nodes are read; anything beyond is missing from
        // the list and from depth lookups.
        var allCats = catRepo.Query(new Paging(0, 1000), false).ToList();
        var catById = allCats.ToDictionary(c => c.Id);

        // Build a tree-by-category lookup and walk parents upward to get indent depth.
        var allTrees = treeRepo.Query(new Paging(0, 1000), false).ToList();
        // Assumes each category has at most one tree node; a duplicate ProductCategoryId makes
        // ToDictionary throw and LoadCategories fails.
        var childToTree = allTrees.ToDictionary(t => t.ProductCategoryId, t => t);
        var treeById = allTrees.ToDictionary(t => t.Id, t => t);

        Categories.Clear();
        foreach (var cat in allCats.OrderBy(c => c.Name))
        {
            int depth = 0;
            if (childToTree.TryGetValue(cat.Id, out var tree))
            {
                var cur = tree;
                // Depth counts resolvable parent links; a parent id missing from the loaded page
                // ends the walk there, so such a node reads as shallower.
                while (cur.ParentProductTreeId is long pid && treeById.TryGetValue(pid, out var parent))
                {
                    depth++;
                    cur = parent;
                    // Caps the walk in case the parent links form a loop; depth stays at 17 or
                    // below.
                    if (depth > 16) break; // cycle guard
                }
            }
            // Depth 3 gives six leading spaces before the name.
            var indent = new string(' ', depth * 2); // 2 spaces per level
            Categories.Add(new CategoryFilterItem
            {
                Id = cat.Id,
                Name = cat.Name,
                IndentedName = indent + cat.Name
            });
        }

        ApplyCategoryFilter();
    }

    /// <summary>
    /// Repopulates <see cref="FilteredCategories"/> from <see cref="Categories"/>
    /// using the wildcard pattern in <see cref="CategorySearch"/>. Selection
    /// state (<see cref="CategoryFilterItem.IsSelected"/>) is preserved across
    /// filter changes because it lives on the underlying item.
    /// </summary>
    private void ApplyCategoryFilter()
    {
        FilteredCategories.Clear();
        foreach (var c in Categories)
            if (WildcardMatcher.IsMatch(c.Name, _categorySearch))
                FilteredCategories.Add(c);
    }

    private void Reload()
    {
        using var scope = _scopeFactory.CreateScope();
        var orderRepo = scope.ServiceProvider.GetRequiredService<IOrderRepository>();
        var itemRepo = scope.ServiceProvider.GetRequiredService<IOrderItemRepository>();
        var treeRepo = scope.ServiceProvider.GetRequiredService<IProductTreeRepository>();

        // The range is whole local days inclusive: Since=3 May 14:00 and Until=5 May 09:00 give
        // start 3 May 00:00 and end 5 May 23:59:59.9999999. A null Since falls back to seven days
        // before today; a null Until falls back to now, so its day is still covered to the end.
        var sinceLocal = (_since ?? DateTimeOffset.Now.Date.AddDays(-7)).LocalDateTime;
        var untilLocal = (_until ?? DateTimeOffset.Now).LocalDateTime;
        var start = sinceLocal.Date;
        var end = untilLocal.Date.AddDays(1).AddTicks(-1);

        // Status.Processing = landed from WP (the pull asks for processing orders).
        var q = orderRepo.GetByStatus(OrderStatus.Processing, false)
            .Where(o => (o.LastSynced ?? o.Created) >= start
                     && (o.LastSynced ?? o.Created) <= end);

        var pickedCategoryIds = ExpandSelectedToDescendants(treeRepo);
        // Pairs without a picked term do not filter.
        var pickedSlugs = Attributes.Select(a => a.Slug).Where(s => s.Length > 0).ToList();

        // Snapshot the IsSelected set before rebuilding rows; otherwise the
        // wildcard category filter (or any Reload trigger) loses ticked rows.
        var priorSelected = Orders.Where(o => o.IsSelected).Select(o => o.Id).ToHashSet();

        Orders.Clear();
        // Newest first by the same LastSynced-or-Created value the date window filters on, so the
        // order shown matches the range test.
        foreach (var ord in q.OrderByDescending(o => o.LastSynced ?? o.Created).ToList())
        {
            // Reverse-walk category filter: keep the order if at least one of
            // its items is tagged with a selected category (or descendant).
            var items = itemRepo.GetByOrder(ord.Id, false).ToList();

            // An empty picked set means no category filter, so every order in the date range is
            // kept, including orders whose items carry no category.
            if (pickedCategoryIds.Count > 0 &&
                !items.Any(i => i.ProductCategoryId is long cid && pickedCategoryIds.Contains(cid)))
                continue;

            // Intersection: one item's variant code or format must carry all picked term slugs.
            if (pickedSlugs.Count > 0 &&
                !items.Any(i => pickedSlugs.All(s => $"{i.Code} {i.Format}".Contains(s, StringComparison.OrdinalIgnoreCase))))
                continue;

            Orders.Add(new OrderRowViewModel
            {
                Id = ord.Id,
                WpId = TryExtractWpId(ord.ExtRef),
                OrderNumber = ord.OrderNumber,
                Customer = BuildCustomerName(ord),
                Created = ord.Created,
                ItemCount = items.Count,
                IsSelected = priorSelected.Contains(ord.Id)
            });
        }

        // Re-bind row notifications to recompute SelectedOrderCount + CanGoNext
        // after a bulk reload (the old subscriptions go with the rows).
        foreach (var row in Orders)
        {
            // Handlers are attached only to the freshly built rows; RecomputeSelection then runs
            // once for the whole batch rather than once per row.
            row.PropertyChanged += OnRowPropertyChanged;
        }

        RecomputeSelection();
    }

    private void OnRowPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(OrderRowViewModel.IsSelected))
            RecomputeSelection();
    }

    private void SetAll(bool value)
    {
        foreach (var o in Orders) o.IsSelected = value;
    }

    private void RecomputeSelection()
    {
        SelectedOrderCount = Orders.Count(o => o.IsSelected);
        OnPropertyChanged(nameof(CanGoNext));
        OnPropertyChanged(nameof(SelectionSummary));
    }

    /// <summary>
    /// Reverse-walk expansion: start with selected category
    /// ids, then walk the product tree so any product tagged
    /// with a descendant of a selected category also matches the filter.
    /// </summary>
    private System.Collections.Generic.HashSet<long> ExpandSelectedToDescendants(
        IProductTreeRepository treeRepo)
    {
        var selected = Categories.Where(c => c.IsSelected).Select(c => c.Id).ToHashSet();
        if (selected.Count == 0) return selected;

        var allTrees = treeRepo.Query(new Paging(0, 5000), false).ToList();
        // ToDictionary throws if two tree nodes share a ProductCategoryId, so the tree must hold
        // each category at most once.
        var childToTree = allTrees.ToDictionary(t => t.ProductCategoryId, t => t);
        var parentToChildCategories = allTrees
            .Where(t => t.ParentProductTreeId.HasValue)
            .GroupBy(t => t.ParentProductTreeId!.Value)
            .ToDictionary(g => g.Key, g => g.Select(t => t.ProductCategoryId).ToList());

        var expanded = new System.Collections.Generic.HashSet<long>(selected);
        var frontier = new System.Collections.Generic.Stack<long>(selected);
        // Visited stops a cycle in the tree data from looping forever; each category is pushed at
        // most once.
        var visited = new System.Collections.Generic.HashSet<long>(selected);

        while (frontier.Count > 0)
        {
            var cat = frontier.Pop();
            // A category with no tree node, or a node with no children, adds nothing beyond
            // itself.
            if (!childToTree.TryGetValue(cat, out var tree)) continue;
            if (!parentToChildCategories.TryGetValue(tree.Id, out var children)) continue;
            foreach (var child in children)
                if (visited.Add(child)) { expanded.Add(child); frontier.Push(child); }
        }

        return expanded;
    }

    private static string? BuildCustomerName(IOrder ord)
    {
        // When both name parts are missing or blank the invoice e-mail is shown instead, which may
        // itself be null.
        var combined = ((ord.InvoiceFName ?? string.Empty) + " " + (ord.InvoiceLName ?? string.Empty)).Trim();
        return string.IsNullOrWhiteSpace(combined) ? ord.InvoiceEmail : combined;
    }

    private static long TryExtractWpId(string? extRef)
    {
        // The WP id is the digits after the last '|'; "shop|1234" gives 1234. No separator, a
        // trailing separator or a non-numeric tail all give 0.
        if (string.IsNullOrEmpty(extRef)) return 0;
        var i = extRef.LastIndexOf('|');
        if (i < 0 || i == extRef.Length - 1) return 0;
        return long.TryParse(extRef.AsSpan(i + 1), out var wp) ? wp : 0;
    }
}
