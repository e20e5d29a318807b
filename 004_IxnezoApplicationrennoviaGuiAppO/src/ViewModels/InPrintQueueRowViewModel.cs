/*
 * Carries the identifiers and display text of one queued order item, filled once by the queue view
 * model.
 */
using System;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

/// <summary>
/// One row of the In-Print Queue grid.
/// </summary>
public class InPrintQueueRowViewModel : BaseViewModel
{
    private bool _isSelected;

    /// <summary>
    /// These ids are copied from the write-queue row and handed back unchanged when a status change
    /// is enqueued.
    /// </summary>
    public long QueueRowId  { get; set; }
    public long OrderItemId { get; set; }
    public long OrderWpId   { get; set; }
    public long ItemWpId    { get; set; }
    public DateTime StagedAt { get; set; }

    /// <summary>Two-way bound to the row's CheckBox.</summary>
    public bool IsSelected
    {
        // Only IsSelected raises PropertyChanged, and the queue view model listens for this name
        // to recount selections.
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    public string OrderNumber  { get; set; } = string.Empty;
    public string ProductName  { get; set; } = string.Empty;
    public string Variant      { get; set; } = string.Empty;
    public string CategoryName { get; set; } = string.Empty;
}
