namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;
/// <summary>
/// Idle is the state outside a run; Copying and BumpingOrders name the two batch stages.
/// </summary>
public enum BatchPhase { Idle, Copying, BumpingOrders }
