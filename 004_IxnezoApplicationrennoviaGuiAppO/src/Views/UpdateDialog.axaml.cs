using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views;

public partial class UpdateDialog : Window
{
    public UpdateDialog()
    {
        InitializeComponent();
    }

    private void OnCloseClick(object? sender, RoutedEventArgs e)
    {
        // Only the Close button disposes the view model; closing the window another way skips it.
        if (DataContext is UpdateDialogViewModel viewModel)
        {
            viewModel.Dispose();
        }

        Close();
    }

    public static async Task ShowDialog(Window owner)
    {
        var dlg = new UpdateDialog();
        // The check waits for Opened so it runs after the view model from the XAML DataContext
        // exists and the window shows.
        dlg.Opened += (_, _) =>
        {
            if (dlg.DataContext is UpdateDialogViewModel viewModel && viewModel.CheckCommand.CanExecute(null))
            {
                viewModel.CheckCommand.Execute(null);
            }
        };
        // Returns only after the dialog closes; the result is ignored.
        await dlg.ShowDialog<object>(owner);
    }
}
