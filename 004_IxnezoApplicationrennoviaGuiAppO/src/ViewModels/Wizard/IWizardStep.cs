namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;

public interface IWizardStep
{
    string Title { get; }
    bool CanGoNext { get; }
    bool CanGoBack { get; }
    Task OnEnterAsync();
    /// <summary>
    /// Returning false keeps the wizard on the current step.
    /// </summary>
    Task<bool> OnLeaveAsync();
}
