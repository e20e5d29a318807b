namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views.Wizard;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using global::Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;

public partial class Step4GenerateOutputView : 
    global::Avalonia.Controls.UserControl
{
    private AggregationChipViewModel? _draggedChip;
    private Border? _draggedBorder;

    public Step4GenerateOutputView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private void OnChipPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (sender is not Border border)
            return;
        if (border.DataContext is not AggregationChipViewModel chip)
            return;
        // A click on the checkbox toggles the chip instead of starting a drag.
        if (e.Source is CheckBox)
            return;

        _draggedBorder = border;
        _draggedChip = chip;
        e.Pointer.Capture(border);
    }

    private void OnChipPointerMoved(object? sender, PointerEventArgs e)
    {
        if (_draggedChip == null)
            return;
        if (DataContext is not Step4GenerateOutputViewModel viewModel)
            return;
        if (sender is not Border border)
            return;

        var list = this.FindControl<ItemsControl>("AggregationsList");
        if (list == null)
            return;

        var pointerOnScreen = border.PointToScreen(e.GetPosition(border));
        foreach (var visual in list.GetVisualDescendants())
        {
            if (visual is not Border target || target == _draggedBorder)
                continue;
            if (target.DataContext is not AggregationChipViewModel targetChip)
                continue;

            var bounds = target.Bounds;
            var origin = target.PointToScreen(new Point(0, 0));
            var targetRect = new Rect(origin.X, origin.Y, bounds.Width, bounds.Height);
            if (!targetRect.Contains(new Point(pointerOnScreen.X, pointerOnScreen.Y)))
                continue;

            var fromIndex = viewModel.Aggregations.IndexOf(_draggedChip);
            var toIndex = viewModel.Aggregations.IndexOf(targetChip);
            if (fromIndex < 0 || toIndex < 0 || fromIndex == toIndex)
                break;

            viewModel.Aggregations.Move(fromIndex, toIndex);
            return;
        }
    }

    private void OnChipPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        if (_draggedBorder != null)
            e.Pointer.Capture(null);

        _draggedBorder = null;
        _draggedChip = null;
    }
}
