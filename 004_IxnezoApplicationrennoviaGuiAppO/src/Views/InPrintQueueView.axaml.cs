/*
 * Avalonia user control whose constructor builds its visual tree from the paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views;

public partial class InPrintQueueView : UserControl
{
    public InPrintQueueView()
    {
        InitializeComponent();
    }
}
