namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

/// <summary>
/// Per-media state within one print job; Skipped has no counterpart in PrintJobStatus.
/// </summary>
public enum PrintJobMediaStatus : byte
{
    Pending = 0,
    Printing = 1,
    Completed = 2,
    Failed = 3,
    Skipped = 4
}
