/*
 * States of the application self-update workflow; members are numbered implicitly from zero, so an
 * unset status reads as Idle.
 */
namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Enumerations;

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
