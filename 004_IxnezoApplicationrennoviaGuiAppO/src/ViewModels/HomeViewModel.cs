/*
 * Binds the home page tiles straight to the shell's navigation commands.
 */
using System.Windows.Input;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

/// <summary>
/// Menu page (the "Home" tool).
/// Four large tiles: Pull, Wizard, Queue and Kiosk.
/// The VM holds no state of its own. Tile selection drives MainWindowViewModel navigation.
/// </summary>
public class HomeViewModel : BaseViewModel
{
    private readonly MainWindowViewModel _shell;

    public HomeViewModel(MainWindowViewModel shell)
    {
        _shell = shell;
    }

    /// <summary>
    /// Each getter reads the shell's command on every access and caches nothing, so a tile always
    /// runs the command the shell currently exposes.
    /// </summary>
    public ICommand PullCommand           => _shell.ShowPullCommand;
    public ICommand WizardCommand         => _shell.ShowWizardCommand;
    public ICommand QueueCommand          => _shell.ShowQueueCommand;
    public ICommand KioskCommand          => _shell.ShowKioskCommand;
}
