using Avalonia.Controls;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views.Wizard;

/// <summary>
/// Krok 2 – výběr položek zvolených objednávek (hledání, výběr, souhrn stavů tisku).
/// </summary>
public partial class Step2SelectItemsView : UserControl
{
    public Step2SelectItemsView()
    {
        InitializeComponent();
    }
}
