using System;
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia;
using Avalonia.Threading;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views;

public partial class SplashScreen : Window
{
    private readonly TextBlock _statusText;
    private readonly TextBlock _errorText;
    private readonly TextBlock _versionText;
    private readonly ProgressBar _progressBar;

    public SplashScreen()
    {
        InitializeComponent();
        // The names must match the XAML Name attributes.
        _statusText = this.FindControl<TextBlock>("StatusText")!;
        _errorText = this.FindControl<TextBlock>("ErrorText")!;
        _versionText = this.FindControl<TextBlock>("VersionText")!;
        _progressBar = this.FindControl<ProgressBar>("ProgressBar")!;

        // Set version
        var version = Assembly.GetExecutingAssembly().GetName().Version;
        _versionText.Text = version != null
            ? $"Version {version.Major}.{version.Minor}.{version.Build}"
            : "Version 1.0.0";
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public void UpdateStatus(string status, int progress)
    {
        // Callers may report progress from a background startup thread, so both controls are set
        // through the UI dispatcher. The bar's range is 0 to 100, and Avalonia clamps values
        // outside it.
        Dispatcher.UIThread.Post(() =>
        {
            _statusText.Text = status;
            _progressBar.Value = progress;
        });
    }

    // Show an error message on startup failure
    public void ShowError(string errorMessage)
    {
        Dispatcher.UIThread.Post(() =>
        {
            // StatusText and ErrorText share grid row 2, so the status line is hidden to keep the
            // two from overlapping.
            _statusText.IsVisible = false;
            _errorText.Text = errorMessage;
            _errorText.IsVisible = true;
            _progressBar.Foreground = new SolidColorBrush(Color.Parse("#ff5555"));  // Red color for error progress bar
        });
    }
}
