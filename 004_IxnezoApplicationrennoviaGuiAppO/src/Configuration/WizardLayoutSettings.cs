namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

/// <summary>
/// Remembered layout of the wizard and its side windows: the Step 1 splitter ratio and the sync
/// queue window's position and size (0 = not stored yet).
/// </summary>
public class WizardLayoutSettings
{
    /// <summary>Share of the Step 1 filter row in the filter + orders height.</summary>
    public double Step1FilterRowRatio { get; set; } = 0.4;
    public int SyncQueueWindowLeft { get; set; }
    public int SyncQueueWindowTop { get; set; }
    public int SyncQueueWindowWidth { get; set; }
    public int SyncQueueWindowHeight { get; set; }
}
