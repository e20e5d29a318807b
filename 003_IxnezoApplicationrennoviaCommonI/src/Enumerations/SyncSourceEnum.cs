namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Enumerations;

/// <summary>Sync source stamp.</summary>
public enum SyncSourceEnum : byte
{
    /// <summary>
    /// Unknown is zero, so a default value reads as no source.
    /// </summary>
    Unknown = 0,
    App = 1,
    Shop = 2,
}
