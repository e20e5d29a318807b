namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Enumerations;

/// <summary>
/// Status of the update flow; Failed and Cancelled end a run.
/// </summary>
public enum UpdateStatus
{
    Idle,
    Checking,
    UpToDate,
    UpdateAvailable,
    Downloading,
    Verifying,
    ReadyToInstall,
    Installing,
    Failed,
    Cancelled
}
