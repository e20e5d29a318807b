using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views;

public partial class Step3FindReplacePreviewWindow : Window
{
    public Action? ApplyCallback { get; set; }

    public Step3FindReplacePreviewWindow()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private void OnApplyClick(object? sender, RoutedEventArgs e)
    {
        // Runs before Close so the changes are applied while the dialog is still open; with no
        // callback set, Apply only closes the window.
        ApplyCallback?.Invoke();
        Close();
    }

    private void OnCloseClick(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
