using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Contracts;

/// <summary>
/// Flags values, so one view model can support several view modes at once, e.g. Grid | Tree = 5.
/// </summary>
[Flags]
public enum ViewModeSupport
{
    None    = 0,
    Grid    = 1 << 0,
    Gallery = 1 << 1,
    Tree    = 1 << 2,
}

public interface IAgendaViewModel : INotifyPropertyChanged
{
    void Search(string searchText);
    string SearchText { get; }
    bool IsFilterActive { get; }

    /// <summary>
    /// The sign of direction selects the page to move to; the page-bound flags report whether
    /// moving back or forward is possible.
    /// </summary>
    void ChangePage(int direction);
    int CurrentPage { get; }
    int PageSize { get; }
    int TotalFilteredItems { get; }
    int TotalPages { get; }
    bool CanGoToPreviousPage { get; }
    bool CanGoToNextPage { get; }
    string PageInfo { get; }

    bool HasSelection { get; }
    /// <summary>
    /// Settable so the view layer can push its own selection count back into the view model.
    /// </summary>
    int SelectedCount { get; set; }
    /// <summary>
    /// Held separately from SelectedCount and also settable by the view layer.
    /// </summary>
    int TransientCount { get; set; }
    void SelectAll();
    void DeselectAll();
    void RemoveSelected();
    void Refresh();

    /// <summary>
    /// None means the agenda offers no view mode at all.
    /// </summary>
    ViewModeSupport SupportedViewModes { get; }

    /// <summary>The item being edited in the form. Null when multiple items are selected or no selection is active.</summary>
    object? SelectedEditItem { get; }
    /// <summary>Property names exposed to the form layer for bidirectional binding. Null when multiple items are selected.</summary>
    IReadOnlyList<string>? EditablePropertyNames { get; }
    void RefreshSelectedItem();
    void SaveItem();

    /// <summary>Validation errors produced by the last ValidateEditForm() call. Bound reactively by the form layer.</summary>
    ObservableCollection<string> ValidationErrors { get; }
    /// <summary>Runs validation against the current SelectedEditItem and populates ValidationErrors. No-op when no item is selected.</summary>
    void ValidateEditForm();
}
