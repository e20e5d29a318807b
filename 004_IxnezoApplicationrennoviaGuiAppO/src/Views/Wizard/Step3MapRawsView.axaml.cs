using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views.Wizard
{
  public partial class Step3MapRawsView : UserControl
  {
    public Step3MapRawsView()
    {
      InitializeComponent();
    }

    private async void OnTestClick(object? sender, RoutedEventArgs e)
    {
      if (this.DataContext is not Step3MapRawsViewModel vm) return;
      Step3FindReplacePreviewViewModel? preview = vm.BuildPreview();
      if (preview == null) return;

      // Without an owning Window (e.g. hosted outside a desktop window) the preview opens
      // non-modally, so Apply can run while the grid stays editable.
      Window? owner = TopLevel.GetTopLevel(this) as Window;
      var window = new Step3FindReplacePreviewWindow
      {
        DataContext = preview,
        ApplyCallback = () =>
        {
          if (vm.ApplyFindReplaceCommand.CanExecute(null))
            vm.ApplyFindReplaceCommand.Execute(null);
        },
      };

      if (owner != null)
        await window.ShowDialog(owner);
      else
        window.Show();
    }

    private void OnBeginningEdit(object? sender, DataGridBeginningEditEventArgs e)
    {
      // Snapshot before the cell enters edit mode so a manual stem edit can be undone.
      if (this.DataContext is Step3MapRawsViewModel vm)
        vm.CaptureManualEditSnapshot();
    }

    private void OnRowDoubleTapped(object? sender, TappedEventArgs e)
    {
      if (this.DataContext is not Step3MapRawsViewModel vm) return;
      Visual? v = e.Source as Visual;
      // Double-tap arrives from an inner cell element; walk up the visual tree to the row to get
      // its item.
      while (v != null && v is not DataGridRow)
        v = v.GetVisualParent();
      if (v is DataGridRow row &&
          row.DataContext is MapRawRowViewModel mrr &&
          vm.PickManualFileCommand.CanExecute(mrr))
      {
        vm.PickManualFileCommand.Execute(mrr);
      }
    }
  }
}
