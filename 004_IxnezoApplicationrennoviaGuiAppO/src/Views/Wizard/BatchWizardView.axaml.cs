using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Views.Wizard;

public partial class BatchWizardView : UserControl
{
    /// <summary>
    /// Hosts the batch wizard; each step view model is mapped to its step view by the data
    /// templates in the XAML.
    /// </summary>
    public BatchWizardView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loads the XAML at runtime; without this call the control renders empty and named elements
    /// stay unset.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
