using System.Text;
using System.Text.RegularExpressions;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Compiles and applies the Find/Replace pattern grammar. Free of UI types so
/// it can be unit-tested without Avalonia.
/// </summary>
/// <remarks>
/// Pattern grammar:
/// <list type="bullet">
///   <item>A run of n <c>#</c> matches exactly n digits, captured as a group</item>
///   <item>A run of n <c>?</c> matches exactly n letters (Unicode-aware), captured as a group</item>
///   <item>A run of n <c>.</c> matches exactly n characters, captured as a group</item>
///   <item><c>*</c> matches any (possibly empty) sequence — non-greedy, captured as a group</item>
///   <item><c>\</c> escapes the next character; everything else is matched literally</item>
/// </list>
/// Matching is case-insensitive; replacements may refer to the groups via <c>$1</c>, <c>$2</c>, …
/// </remarks>
public sealed class FindReplaceEngine
{
    /// <summary>Per-match timeout. Bounds catastrophic match cost on weird inputs.</summary>
    private static readonly TimeSpan RegexTimeout = TimeSpan.FromMilliseconds(250);

    /// <summary>Single-entry cache: the last compiled Find pattern. UI commits often, hot loops don't.</summary>
    private FindReplacePlan? _cachedPlan;
    /// <summary>
    /// The plan is reused only when Find text, pattern mode and anchor all match exactly (ordinal);
    /// changing any one of them recompiles.
    /// </summary>
    private string? _cachedFind;
    private bool _cachedUsePatterns;
    private FindReplaceAnchor _cachedAnchor = FindReplaceAnchor.None;

    /// <summary>
    /// Compiles <paramref name="findPattern"/> per the active options. The result
    /// can be cached by the caller and reused across replacements — that's how
    /// <see cref="Apply"/> stays cheap inside bulk operations.
    /// </summary>
    public FindReplacePlan Compile(
        string findPattern,
        bool usePatterns,
        FindReplaceAnchor anchor = FindReplaceAnchor.None)
    {
        // A single-entry cache with no locking, so one engine instance is meant for one thread at
        // a time.
        if (_cachedPlan is not null
            && string.Equals(_cachedFind, findPattern, StringComparison.Ordinal)
            && _cachedUsePatterns == usePatterns
            && _cachedAnchor == anchor)
        {
            return _cachedPlan;
        }

        var plan = CompileCore(findPattern, usePatterns, anchor);
        _cachedPlan = plan;
        _cachedFind = findPattern;
        _cachedUsePatterns = usePatterns;
        _cachedAnchor = anchor;
        return plan;
    }

    /// <summary>
    /// Applies <paramref name="plan"/> to <paramref name="source"/>. When the
    /// plan describes an empty Find string the source comes back unchanged —
    /// the caller is expected to short-circuit before calling.
    /// </summary>
    public string Apply(
        string source,
        FindReplacePlan plan,
        string replacement,
        FindReplaceMatchCount count,
        FindReplaceDirection direction)
    {
        // Null or empty sources come back as they are, before the plan is consulted.
        if (string.IsNullOrEmpty(source)) return source;
        if (plan.IsEmpty || plan.IsInvalid) return source;
        // A null replacement counts as deletion of the match.
        replacement ??= string.Empty;

        if (plan.UsesPatterns)
            return ApplyPattern(source, plan, replacement, count, direction);
        return ApplyLiteral(source, plan.Original, replacement, count, direction, plan.Anchor);
    }

    // -----------------------------------------------------------------
    // Pattern apply (regex path)
    // -----------------------------------------------------------------

    private static string ApplyPattern(
        string source,
        FindReplacePlan plan,
        string replacement,
        FindReplaceMatchCount count,
        FindReplaceDirection direction)
    {
        try
        {
            // For All, direction is ignored: a regex replace of every match comes out the same
            // whichever way it scans.
            return (count, direction) switch
            {
                (FindReplaceMatchCount.All, _) =>
                    plan.Regex!.Replace(source, replacement),
                (FindReplaceMatchCount.First, FindReplaceDirection.LeftToRight) =>
                    plan.Regex!.Replace(source, replacement, count: 1),
                (FindReplaceMatchCount.First, FindReplaceDirection.RightToLeft) =>
                    ReplaceFirstRightToLeft(source, plan.RegexRtl!, replacement),
                _ => source,
            };
        }
        catch (RegexMatchTimeoutException)
        {
            // The user's pattern blew past the per-call budget — treat as a no-op so one bad
            // file doesn't fail the whole batch.
            return source;
        }
    }

    /// <summary>
    /// Finds the last match with the right-to-left regex and substitutes the
    /// expanded replacement into that match's region.
    /// </summary>
    private static string ReplaceFirstRightToLeft(string source, Regex rtl, string replacement)
    {
        // The RightToLeft regex's first match is the rightmost one, so "First" from the right
        // edits the last occurrence only.
        Match m = rtl.Match(source);
        if (!m.Success) return source;
        // Result expands $1, $2… against this match's groups, just as Regex.Replace would.
        string expanded = m.Result(replacement);
        return string.Concat(source.AsSpan(0, m.Index), expanded.AsSpan(), source.AsSpan(m.Index + m.Length));
    }

    // -----------------------------------------------------------------
    // Literal apply (no regex; honours IndexOf direction for First)
    // -----------------------------------------------------------------

    private static string ApplyLiteral(
        string source,
        string find,
        string replacement,
        FindReplaceMatchCount count,
        FindReplaceDirection direction,
        FindReplaceAnchor anchor)
    {
        // Literal mode is case-sensitive and ordinal, unlike pattern mode, which ignores case.
        if (string.IsNullOrEmpty(find)) return source;

        if (anchor == FindReplaceAnchor.Start)
        {
            // With an anchor, only a prefix or suffix is replaced, and count and direction are
            // ignored. For example, "AB-1" with Start "AB" and replacement "X" gives "X-1".
            if (!source.StartsWith(find, StringComparison.Ordinal)) return source;
            return string.Concat(replacement.AsSpan(), source.AsSpan(find.Length));
        }

        if (anchor == FindReplaceAnchor.End)
        {
            if (!source.EndsWith(find, StringComparison.Ordinal)) return source;
            return string.Concat(source.AsSpan(0, source.Length - find.Length), replacement.AsSpan());
        }

        if (count == FindReplaceMatchCount.All)
            return source.Replace(find, replacement, StringComparison.Ordinal);

        // LastIndexOf gives the rightmost occurrence. For example, in "a-a-a" with Find "a" and
        // replacement "b", RightToLeft gives "a-a-b".
        int idx = direction == FindReplaceDirection.LeftToRight
            ? source.IndexOf(find, StringComparison.Ordinal)
            : source.LastIndexOf(find, StringComparison.Ordinal);
        if (idx < 0) return source;
        return string.Concat(source.AsSpan(0, idx), replacement.AsSpan(), source.AsSpan(idx + find.Length));
    }

    // -----------------------------------------------------------------
    // Pattern→regex compile
    // -----------------------------------------------------------------

    private static FindReplacePlan CompileCore(string findPattern, bool usePatterns, FindReplaceAnchor anchor)
    {
        if (string.IsNullOrEmpty(findPattern))
            return new FindReplacePlan { Original = findPattern, UsesPatterns = usePatterns, Anchor = anchor };

        if (!usePatterns)
        {
            return new FindReplacePlan
            {
                Original = findPattern,
                UsesPatterns = false,
                Anchor = anchor,
            };
        }

        // Only the dangling-backslash case returns an error here; other bad regexes are caught
        // when the Regex is constructed.
        var (regexSource, error) = BuildRegexPattern(findPattern);
        if (error is not null)
        {
            return new FindReplacePlan
            {
                Original = findPattern,
                UsesPatterns = true,
                Anchor = anchor,
                ErrorMessage = error,
            };
        }

        // Anchors wrap the whole translated pattern, so the match must touch the start or the end
        // of the string.
        if (anchor == FindReplaceAnchor.Start) regexSource = "^" + regexSource;
        else if (anchor == FindReplaceAnchor.End) regexSource += "$";

        try
        {
            // CultureInvariant keeps case-insensitive matching the same whatever the user's
            // locale.
            var options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
            var rx = new Regex(regexSource, options, RegexTimeout);
            // The RightToLeft copy is built up front so a plan never needs compiling again for the
            // RightToLeft First case.
            var rtl = new Regex(regexSource, options | RegexOptions.RightToLeft, RegexTimeout);
            return new FindReplacePlan
            {
                Original = findPattern,
                UsesPatterns = true,
                Anchor = anchor,
                Regex = rx,
                RegexRtl = rtl,
            };
        }
        catch (ArgumentException ex)
        {
            // Construction errors become a plan error message instead of an exception, so the UI
            // can show it as status.
            return new FindReplacePlan
            {
                Original = findPattern,
                UsesPatterns = true,
                Anchor = anchor,
                ErrorMessage = ex.Message,
            };
        }
    }

    /// <summary>
    /// Walks the custom pattern string and rewrites literal chunks via
    /// <see cref="Regex.Escape"/> so the user's punctuation and digits don't
    /// get reinterpreted as regex syntax. Returns an error message when a
    /// trailing backslash survives — that's the only construct that can't be
    /// sanitised automatically.
    /// </summary>
    internal static (string pattern, string? error) BuildRegexPattern(string pattern)
    {
        // Literal characters pile up in a buffer and are escaped as one chunk when a wildcard or
        // the end is reached.
        var sb = new StringBuilder();
        var literal = new StringBuilder();

        void Flush()
        {
            if (literal.Length == 0) return;
            sb.Append(Regex.Escape(literal.ToString()));
            literal.Clear();
        }

        for (int i = 0; i < pattern.Length; i++)
        {
            char c = pattern[i];
            switch (c)
            {
                // An escaped character goes into the literal buffer, so "\#" matches a real '#'
                // and its Regex.Escape output stays literal.
                case '\\' when i + 1 < pattern.Length:
                    literal.Append(pattern[++i]);
                    break;
                case '\\':
                    return (string.Empty, "Dangling escape '\\' at end of pattern");
                case '#':
                case '?':
                case '.':
                    {
                        Flush();
                        int n = 0;
                        // This consumes the whole run of the same wildcard; i-- then steps back so
                        // the for loop's i++ lands on the next character. For example, "##"
                        // becomes (\d{2}), one group.
                        while (i < pattern.Length && pattern[i] == c) { n++; i++; }
                        i--;
                        // Each run becomes its own capture group, numbered left to right, which is
                        // what $1, $2 in the replacement refer to.
                        sb.Append('(').Append(c switch
                        {
                            '#' => @"\d",
                            '?' => @"\p{L}",
                            _ => ".",
                        }).Append('{').Append(n).Append('}').Append(')');
                        break;
                    }
                case '*':
                    Flush();
                    // The lazy form makes "*" take the shortest span that still lets the rest of
                    // the pattern match.
                    sb.Append("(.*?)");
                    break;
                default:
                    literal.Append(c);
                    break;
            }
        }
        // Flushes any literal text left after the last wildcard.
        Flush();
        return (sb.ToString(), null);
    }
}
