using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views;

/// <summary>
/// Kiosk screen: gallery, processing and result stages of <see cref="ViewModels.KioskViewModel"/>.
/// </summary>
public partial class KioskView : UserControl
{
    public KioskView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
