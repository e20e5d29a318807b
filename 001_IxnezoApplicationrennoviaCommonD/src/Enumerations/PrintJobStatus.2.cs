namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

/// <summary>
/// Job-level state; Cancelled replaces the media-level Skipped.
/// </summary>
public enum PrintJobStatus : byte
{
    Pending = 0,
    Printing = 1,
    Completed = 2,
    Failed = 3,
    Cancelled = 4
}
