using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views;

/// <summary>
/// HomeView.
/// </summary>
public partial class HomeView : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HomeView"/> class.
    /// </summary>
    public HomeView()
    {
        // Loads the XAML, whose texts come from static resource strings resolved against the
        // culture chosen at start-up.
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
