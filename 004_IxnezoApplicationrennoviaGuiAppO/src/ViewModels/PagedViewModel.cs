using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Contracts;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Input;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

/// <summary>
/// Base class for paginated entity list view models.
/// Subclasses provide the filtered items via GetFilteredItems, and PagedViewModel handles slicing and navigation.
/// </summary>
public abstract class PagedViewModel<TItem> : BaseViewModel, IAgendaViewModel
{
    /// <summary>
    /// Read once in the constructor from IOption, falling back to 20 when the option is missing;
    /// later changes go through PageSize, which ignores zero and negative values.
    /// </summary>
    private int _pageSize;
    private int _currentPage = 1;
    private int _totalFilteredItems;
    private ObservableCollection<string>? _validationErrors;

    /// <summary>All items from the data service (unfiltered). Subclasses populate this.</summary>
    protected List<TItem> AllItems { get; } = [];

    /// <summary>Current page of the filtered items for display. Set by RefreshPagedView.</summary>
    public ObservableCollection<TItem> Items { get; } = [];

    /// <summary>
    /// Returns the filtered set of items.
    /// Subclasses implement their Search/filter logic and return the result.
    /// </summary>
    protected abstract IEnumerable<TItem> GetFilteredItems();

    /// <summary>
    /// Resolves IOption through the static App service locator, so the app's services must be built
    /// before any subclass is constructed.
    /// </summary>
    protected PagedViewModel()
    {
        var option = App.GetService<IOption>()!;
        _pageSize = option?.ViewPageSize ?? 20;

        // Commands for pagination
        NextPageCommand = new RelayCommand(() => CurrentPage++, () => CanGoToNextPage);
        // First and Last reuse the Previous and Next guards, so they disable exactly when there is
        // no page to move to in that direction.
        PreviousPageCommand = new RelayCommand(() => CurrentPage--, () => CanGoToPreviousPage);
        FirstPageCommand = new RelayCommand(() => CurrentPage = 1, () => CanGoToPreviousPage);
        LastPageCommand = new RelayCommand(() => CurrentPage = TotalPages, () => CanGoToNextPage);
    }

    #region Pagination Properties

    public int PageSize
    {
        get => _pageSize;
        set
        {
            // Zero or negative sizes are dropped silently; a real change jumps back to page 1,
            // since the old page number can point past the end at the new size.
            if (value > 0 && SetProperty(ref _pageSize, value))
            {
                CurrentPage = 1;
                RefreshPagedView();
                OnPropertyChanged(nameof(TotalPages));
                OnPropertyChanged(nameof(CanGoToNextPage));
                OnPropertyChanged(nameof(PageInfo));
            }
        }
    }

    public int CurrentPage
    {
        get => _currentPage;
        set
        {
            // Clamped into 1..TotalPages, so callers may pass 0 or a too-large value. With an
            // empty list TotalPages is 1, so the page never drops to 0.
            var newValue = Math.Max(1, Math.Min(value, TotalPages));
            if (SetProperty(ref _currentPage, newValue))
            {
                // Reruns the subclass filter for the new slice; the Can* flags and PageInfo are
                // raised by hand because they are computed, not stored.
                RefreshPagedView();
                OnPropertyChanged(nameof(CanGoToPreviousPage));
                OnPropertyChanged(nameof(CanGoToNextPage));
                OnPropertyChanged(nameof(PageInfo));
            }
        }
    }

    public int TotalFilteredItems
    {
        get => _totalFilteredItems;
        protected set
        {
            if (SetProperty(ref _totalFilteredItems, value))
            {
                OnPropertyChanged(nameof(TotalPages));
                OnPropertyChanged(nameof(CanGoToPreviousPage));
                OnPropertyChanged(nameof(CanGoToNextPage));
                OnPropertyChanged(nameof(PageInfo));
            }
        }
    }

    /// <summary>
    /// Never below 1, so the Skip in RefreshPagedView stays non-negative. Example: 45 items at size
    /// 20 gives ceil(2.25) = 3 pages; 0 items still gives 1.
    /// </summary>
    public int TotalPages => Math.Max(1, (int)Math.Ceiling((double)TotalFilteredItems / PageSize));

    public bool CanGoToPreviousPage => CurrentPage > 1;
    public bool CanGoToNextPage => CurrentPage < TotalPages;

    public string PageInfo => $"Page {CurrentPage} of {TotalPages} ({TotalFilteredItems} items)";

    public int[] PageSizeOptions => [10, 20, 50, 100];

    #endregion

    #region Pagination Commands

    public ICommand NextPageCommand { get; }
    public ICommand PreviousPageCommand { get; }
    public ICommand FirstPageCommand { get; }
    public ICommand LastPageCommand { get; }

    #endregion

    /// <summary>
    /// Hook for subclasses to update entity-specific statistics after filtering.
    /// Called by RefreshFilteredView with the materialized filtered list.
    /// </summary>
    protected virtual void OnStatsRefresh(List<TItem> filteredItems) { }

    /// <summary>
    /// Hook for subclasses to count transient (unsaved) items on the current page.
    /// Returns 0 by default; override when your entity tracks transient items via IsNew or similar.
    /// </summary>
    protected virtual int CountTransient(ObservableCollection<TItem> pageItems) => 0;

    /// <summary>
    /// Refreshes the filtered list and total count, then updates the paged view.
    /// Call this after search/filter operations.
    /// </summary>
    protected void RefreshFilteredView()
    {
        // Materialized once and passed to both the slicing and the stats hook, so GetFilteredItems
        // runs a single time per refresh.
        var filtered = GetFilteredItems().ToList();
        TotalFilteredItems = filtered.Count;

        // Clamp page if it exceeds new total
        if (CurrentPage > TotalPages)
        {
            // Sets the field directly instead of CurrentPage, because the setter would call
            // RefreshPagedView and filter a second time before the call just below.
            _currentPage = TotalPages;
            OnPropertyChanged(nameof(CurrentPage));
            OnPropertyChanged(nameof(CanGoToPreviousPage));
            OnPropertyChanged(nameof(PageInfo));
        }

        RefreshPagedView(filtered);
        OnStatsRefresh(filtered);
    }

    /// <summary>
    /// Updates Items with the current page slice from the filtered results.
    /// </summary>
    protected void RefreshPagedView(List<TItem>? filteredItems = null)
    {
        // When no list is passed, for example from the PageSize or CurrentPage setters, the filter
        // is run again here.
        filteredItems ??= GetFilteredItems().ToList();

        // Example: page 3 at size 20 skips 40 and takes items 41 to 60; the last page may hold
        // fewer.
        var skip = (CurrentPage - 1) * PageSize;
        var paged = filteredItems.Skip(skip).Take(PageSize).ToList();

        Items.Clear();
        foreach (var item in paged)
        {
            Items.Add(item);
        }

        // TotalItems and TransientCount reflect the filtered total and only the visible page, not
        // AllItems.
        TotalItems = TotalFilteredItems;
        TransientCount = CountTransient(Items);
    }

    #region Navigation

    /// <summary>
    /// Entry point for search text changes. Sets IsFilterActive and delegates to RefreshFilteredView.
    /// </summary>
    public void Search(string searchText)
    {
        SearchText = searchText ?? string.Empty;
        IsFilterActive = !string.IsNullOrWhiteSpace(SearchText);
        // Resets the page before refiltering; at this point the setter still clamps against the
        // previous filter's total.
        CurrentPage = 1;
        RefreshFilteredView();
    }

    public void ChangePage(int direction)
    {
        if (direction < 0 && CanGoToPreviousPage)
            CurrentPage--;
        else if (direction > 0 && CanGoToNextPage)
            CurrentPage++;
    }

    /// <summary>
    /// Clears AllItems, Items, and resets filter/page state.
    /// </summary>
    protected void ResetForLoad()
    {
        // SearchText and IsFilterActive are cleared here, but nothing is refiltered; the subclass
        // has to call RefreshFilteredView after filling AllItems.
        AllItems.Clear();
        Items.Clear();
        SearchText = string.Empty;
        IsFilterActive = false;
        CurrentPage = 1;
    }

    #endregion
    public virtual bool HasSelection => false;
    public virtual void SelectAll() { }
    public virtual void DeselectAll() { }
    public virtual void RemoveSelected() { }
    public virtual void Refresh() { }

    public virtual ViewModeSupport SupportedViewModes => ViewModeSupport.Grid;

    public virtual object? SelectedEditItem => null;
    public virtual IReadOnlyList<string> EditablePropertyNames => [];
    public virtual void RefreshSelectedItem() { }
    public virtual void SaveItem() { }

    /// <summary>
    /// Validation errors blocking save. Cleared on each validation; empty means valid.
    /// </summary>
    public virtual ObservableCollection<string> ValidationErrors => _validationErrors ??= [];

    /// <summary>
    /// Property names that must be non-empty on the selected edit item.
    /// Override in subclasses to declare required fields.
    /// </summary>
    protected virtual IReadOnlyList<string> RequiredPropertyNames => [];

    /// <summary>
    /// Property names whose values must be unique across all items.
    /// Override in subclasses to declare uniqueness constraints.
    /// </summary>
    protected virtual IReadOnlyList<string> UniquePropertyNames => [];

    /// <summary>
    /// Reflection-based checks against SelectedEditItem: required fields first, then uniqueness,
    /// then the subclass hook. The errors list is cleared at the start even when nothing is
    /// selected.
    /// </summary>
    public virtual void ValidateEditForm()
    {
        ValidationErrors.Clear();

        var item = SelectedEditItem;
        if (item is null)
            return;

        var itemType = item.GetType();

        // Resolve the Id of the selected item for exclusion in uniqueness checks
        var idProp = itemType.GetProperty("Id");
        // If the type has no Id property, both sides resolve to null and Equals(null, null) is
        // true, so every item counts as self and the uniqueness check finds nothing.
        var selectedId = idProp?.GetValue(item);

        // Required fields
        foreach (var name in RequiredPropertyNames)
        {
            var prop = itemType.GetProperty(name);
            // Names that do not match a public property are skipped without reporting.
            if (prop is null) continue;
            var val = prop.GetValue(item);
            // Whitespace-only strings count as missing; non-string values fail only when null, so
            // 0 or false passes.
            if (val is string str && string.IsNullOrWhiteSpace(str))
            {
                ValidationErrors.Add($"{name} is required.");
            }
            else if (val is null)
            {
                ValidationErrors.Add($"{name} is required.");
            }
        }

        // Unique fields
        foreach (var name in UniquePropertyNames)
        {
            var prop = itemType.GetProperty(name);
            if (prop is null) continue;

            // Compared through ToString with case ignored, so "abc" and "ABC" collide; empty
            // values are never checked for uniqueness.
            var newVal = prop.GetValue(item)?.ToString();
            if (string.IsNullOrWhiteSpace(newVal)) continue;

            // AllItems holds every item, not only the filtered ones, so duplicates hidden by the
            // current search still count.
            foreach (var existing in AllItems)
            {
                var existingId = idProp?.GetValue(existing);
                if (Equals(existingId, selectedId)) continue; // skip self

                var existingVal = prop.GetValue(existing)?.ToString();
                if (string.Equals(newVal, existingVal, StringComparison.OrdinalIgnoreCase))
                {
                    var existingName = itemType.GetProperty("Name")?.GetValue(existing)?.ToString() ?? "unknown";
                    ValidationErrors.Add($"{name} '{newVal}' is already used by '{existingName}' (ID: {existingId}).");
                    // At most one error per property, naming the first conflicting item.
                    break;
                }
            }
        }

        OnValidateEditForm();
        // Raised explicitly because the collection instance does not change, only its contents.
        OnPropertyChanged(nameof(ValidationErrors));
    }

    protected virtual void OnValidateEditForm() { }
}
