/*
 * Matched is 0, so a default-initialised state reads as Matched.
 */
namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;

/// <summary>Outcome of resolving a thumbnail to its RAW file.</summary>
public enum PrintRawMatchState
{
    Matched = 0,
    MissingThumb = 1,
    MissingRaw = 2,
    Ambiguous = 3,
    AlreadyStaged = 4
}
