using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views.Wizard;

/// <summary>
/// Step 5 — Generate. Shows the template preview, the label grouping choice
/// and the export destination controls.
/// </summary>
public partial class Step5GenerateLabelsView : UserControl
{
    public Step5GenerateLabelsView()
    {
        // Builds the controls and bindings declared in the .axaml; without it the view renders
        // empty.
        InitializeComponent();
    }

    /// <summary>
    /// AvaloniaXamlLoader finds the markup through this class's x:Class name.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
