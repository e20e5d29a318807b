using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

/// <summary>
/// One row per sync run; ErrorMessage is meant to be filled when Status is Failed or
/// PartialSuccess.
/// </summary>
public interface ISyncSession : IIdEntity, ITrackedEntity
{
    SyncStatus Status { get; set; }
    SyncType SyncType { get; set; }
    SyncDirection SyncDirection { get; set; }
    string? ErrorMessage { get; set; }
    /// <summary>
    /// Reference the shop side gives for this run, if any.
    /// </summary>
    string? RemoteSessionRef { get; set; }
}
