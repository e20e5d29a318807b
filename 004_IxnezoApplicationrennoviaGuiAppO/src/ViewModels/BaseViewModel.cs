/*
 * Supplies the change-notification plumbing and shared status-bar state for every view model. Each
 * settable property stores its value through SetProperty, which raises PropertyChanged only when
 * the value really changes. The display strings PagingDisplay, SelectedDisplay and
 * TransientDisplay hold no state of their own and are rebuilt on every read. For that reason the
 * setters that feed them also raise a notification for the derived name. Subclasses get IsEditing,
 * IsLoading, HasChanges, filter, paging, selection and transient counters without declaring them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

/// <summary>
/// Base class for all ViewModels.
/// Implements the property-changed notification contract (INotifyPropertyChanged).
/// Adds shared state flags so individual view models don't each reinvent IsEditing, IsLoading, HasChanges, etc.
/// </summary>
public abstract class BaseViewModel : INotifyPropertyChanged
{
    // ---------------------------------------
    // INotifyPropertyChanged
    // ---------------------------------------

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged for the calling property (caller-supplied via CallerMemberName).
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        // When there are no subscribers, the null-conditional invoke does nothing, so raising
        // before any binding attaches has no effect. Because the method is virtual, a subclass can
        // override it to see every notification.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Backing-field setter helper. Sets the field, raises OnPropertyChanged when value differs.
    /// </summary>
    protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        // EqualityComparer<T>.Default uses the type's own Equals, so a different string instance
        // with the same text counts as unchanged. The false result lets callers skip notifications
        // for derived properties.
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    // ---------------------------------------
    // Shared state flags
    // ---------------------------------------

    private bool _isEditing;
    /// <summary>True while the user is editing persisted data (a draft exists that can be saved).</summary>
    public bool IsEditing
    {
        get => _isEditing;
        set => SetProperty(ref _isEditing, value);
    }

    private bool _isLoading;
    /// <summary>True while a data operation is in progress (load, fetch, save).</summary>
    public bool IsLoading
    {
        get => _isLoading;
        set => SetProperty(ref _isLoading, value);
    }

    private bool _hasChanges;
    /// <summary>True when there are unsaved changes in the current view.</summary>
    public bool HasChanges
    {
        get => _hasChanges;
        set => SetProperty(ref _hasChanges, value);
    }

    private string _searchText = string.Empty;
    /// <summary>Free-text filter applied by the list view model when "Filter" action is invoked.</summary>
    public string SearchText
    {
        get => _searchText;
        set => SetProperty(ref _searchText, value);
    }

    private bool _isFilterActive;
    /// <summary>True when a Filter has been applied and not yet cleared (shows the Clear button).</summary>
    public bool IsFilterActive
    {
        get => _isFilterActive;
        set => SetProperty(ref _isFilterActive, value);
    }

    /// <summary>
    /// Starts at 1 because paging is 1-based; PageSize defaults to 20 rows.
    /// </summary>
    private int _currentPage = 1;
    /// <summary>Current page number (1-based) when the grid is paginated.</summary>
    public int CurrentPage
    {
        get => _currentPage;
        set
        {
            // The bool result gates the second notification, so PagingDisplay is re-announced only
            // when the page number actually changed.
            if (SetProperty(ref _currentPage, value))
                OnPropertyChanged(nameof(PagingDisplay));
        }
    }

    private int _pageSize = 20;
    /// <summary>Rows per page.</summary>
    public int PageSize
    {
        get => _pageSize;
        set
        {
            if (SetProperty(ref _pageSize, value))
            {
                OnPropertyChanged(nameof(TotalPages));
                OnPropertyChanged(nameof(PagingDisplay));
            }
        }
    }

    private int _totalItems;
    /// <summary>Total rows in the underlying query (post-filter). Drives PagingDisplay.</summary>
    public int TotalItems
    {
        get => _totalItems;
        set
        {
            if (SetProperty(ref _totalItems, value))
            {
                // A new total changes both the page count and the text built from it, so both
                // names are raised. Example: 45 items at PageSize 20 gives 45 / 20.0 = 2.25,
                // rounded up to 3, so the first page reads "Page 1 of 3".
                OnPropertyChanged(nameof(TotalPages));
                OnPropertyChanged(nameof(PagingDisplay));
            }
        }
    }

    /// <summary>Computed: ceil(TotalItems / PageSize); 1 when PageSize is not positive.</summary>
    public int TotalPages => PageSize <= 0 ? 1 : (int)Math.Ceiling(TotalItems / (double)PageSize);

    /// <summary>"Page X of Y" string for the status bar.</summary>
    public string PagingDisplay => $"Page {CurrentPage} of {TotalPages}";

    private int _selectedCount;
    /// <summary>Number of rows the user has selected in the grid.</summary>
    public int SelectedCount
    {
        get => _selectedCount;
        set
        {
            // SelectedDisplay is built from SelectedCount, so it is re-raised whenever the count
            // changes.
            if (SetProperty(ref _selectedCount, value))
                OnPropertyChanged(nameof(SelectedDisplay));
        }
    }

    /// <summary>"Selected: N" string for the status bar.</summary>
    public string SelectedDisplay => $"Selected: {SelectedCount}";

    private int _transientCount;
    /// <summary>Number of rows present in the current page but not yet persisted (state = Transient).</summary>
    public int TransientCount
    {
        get => _transientCount;
        set
        {
            if (SetProperty(ref _transientCount, value))
                OnPropertyChanged(nameof(TransientDisplay));
        }
    }

    /// <summary>"Transient #: N" string for the status bar.</summary>
    public string TransientDisplay => $"Transient #: {TransientCount}";
}
