using Avalonia.Controls;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views;

public partial class PullView : UserControl
{
    /// <summary>
    /// Code-behind only loads the markup; PullViewModel supplies all state and commands.
    /// </summary>
    public PullView()
    {
        InitializeComponent();
    }
}
