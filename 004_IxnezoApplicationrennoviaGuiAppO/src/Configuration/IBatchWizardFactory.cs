using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

/// <summary>
/// Each call returns a new wizard instance, so a batch run starts from a fresh state rather than
/// reusing an earlier one.
/// </summary>
public interface IBatchWizardFactory
{
    BatchWizardViewModel Create();
}
