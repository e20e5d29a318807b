using System.Text.RegularExpressions;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Result of compiling a Find pattern + options. Either holds the compiled
/// regex (and the engine knows it's a regex apply) or a literal string (and
/// the engine does plain ordinal replace).
/// </summary>
public sealed class FindReplacePlan
{
    /// <summary>The caller's raw Find text — used both for diagnostics and for plain-mode comparison.</summary>
    public string Original { get; init; } = string.Empty;

    /// <summary>True when the caller chose the pattern engine (<c>#</c>, <c>*</c>, etc.).</summary>
    public bool UsesPatterns { get; init; }

    /// <summary>Anchor for this Find/Rename pair.</summary>
    public FindReplaceAnchor Anchor { get; init; }

    /// <summary>Compiled left-to-right regex. Null in literal mode.</summary>
    public Regex? Regex { get; init; }

    /// <summary>Compiled with <see cref="RegexOptions.RightToLeft"/> for right-to-left scanning. Null in literal mode.</summary>
    public Regex? RegexRtl { get; init; }

    /// <summary>Non-null when pattern compilation failed. The caller surfaces this as a status message.</summary>
    public string? ErrorMessage { get; init; }

    /// <summary>
    /// An empty or null Find yields an empty plan; Apply returns the source unchanged for it, and
    /// so also for a plan flagged invalid.
    /// </summary>
    public bool IsEmpty => string.IsNullOrEmpty(Original);
    public bool IsInvalid => ErrorMessage is not null;
}
