/*
 * Holds the result of one compile: the find text, its mode and anchor, and either compiled forward
 * and right-to-left regexes or an error message, plus the two checks the engine uses to pass names
 * through unchanged.
 */
using System.Text.RegularExpressions;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Pre-compiled find/replace payload — build once via <see cref="FindReplaceEngine.Compile(string,bool,FindReplaceAnchor)"/>
/// and reuse across the every rename in the active gallery. The plan caches the compiled
/// regex objects.
/// </summary>
public sealed class FindReplacePlan
{
    public string Original { get; init; } = string.Empty;
    public bool UsesPatterns { get; init; }
    public FindReplaceAnchor Anchor { get; init; }
    public Regex? Regex { get; init; }
    public Regex? RegexRtl { get; init; }
    public string? ErrorMessage { get; init; }

    public bool IsEmpty => string.IsNullOrEmpty(Original);
    public bool IsInvalid => ErrorMessage is not null;
}
