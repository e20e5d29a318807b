/*
 * Turns a find setting into a reusable plan and applies that plan to filenames. Compile remembers
 * only the most recent plan. Repeated calls with the same find text, mode and anchor across a
 * gallery return the same object, and any change rebuilds it. Apply uses regex replacement when
 * the plan uses patterns and ordinal string search otherwise; empty, invalid or timed-out cases
 * return the source untouched. BuildRegexPattern translates wildcards into a regex, and
 * CompileCore anchors that regex and compiles it twice, once per direction.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Translates wildcard-style find/replace settings into a compiled <see cref="Regex"/> /
/// literal plan, then applies that plan to a target string. The pattern syntax:
/// <list type="bullet">
/// <item><description><c>*</c> — any sequence (lazy)</description></item>
/// <item><description><c>#</c> — one digit</description></item>
/// <item><description><c>?</c> — one Unicode letter</description></item>
/// <item><description><c>.</c> — one of any character</description></item>
/// <item><description><c>\c</c> — literal <c>c</c> (escape; useful for matching a literal <c>*</c> or <c>#</c>)</description></item>
/// </list>
/// Repeated <c>#</c>/<c>?</c>/<c>.</c> runs become <c>{n}</c> repetitions of the underlying
/// regex class, so <c>IMG_###</c> matches exactly three digits after <c>IMG_</c>.
/// </summary>
public sealed class FindReplaceEngine
{
    /// <summary>
    /// Per-pass timeout. Real-world find/replace patterns are tiny; a runaway regex is a
    /// bug not a workload, but a 250 ms cap protects the UI if a user types something
    /// pathological like <c>(a+)+b</c> against a long filename.
    /// </summary>
    private static readonly TimeSpan RegexTimeout = TimeSpan.FromMilliseconds(250);

    /// <summary>
    /// One-entry memo of the last plan and the three arguments it was built from; a call with any
    /// differing argument overwrites all four.
    /// </summary>
    private FindReplacePlan? _cachedPlan;
    private string? _cachedFind;
    private bool _cachedUsePatterns;
    private FindReplaceAnchor _cachedAnchor;

    public FindReplacePlan Compile(string findPattern, bool usePatterns, FindReplaceAnchor anchor = FindReplaceAnchor.None)
    {
        // Find text compares ordinally, so a change only in letter case still recompiles.
        if (_cachedPlan is not null
            && string.Equals(_cachedFind, findPattern, StringComparison.Ordinal)
            && _cachedUsePatterns == usePatterns
            && _cachedAnchor == anchor)
        {
            return _cachedPlan;
        }

        FindReplacePlan plan = CompileCore(findPattern, usePatterns, anchor);
        _cachedPlan = plan;
        _cachedFind = findPattern;
        _cachedUsePatterns = usePatterns;
        _cachedAnchor = anchor;
        return plan;
    }

    /// <summary>
    /// Apply the pre-compiled <paramref name="plan"/> to <paramref name="source"/>, replacing
    /// all occurrences (or only the first / last, depending on <paramref name="count"/> and
    /// <paramref name="direction"/>) with <paramref name="replacement"/>.
    /// </summary>
    /// <remarks>
    /// Empty / invalid plans pass the source through unchanged so the preview keeps rendering
    /// the original name while the user is mid-edit.
    /// </remarks>
    public string Apply(
        string source,
        FindReplacePlan plan,
        string replacement,
        FindReplaceMatchCount count,
        FindReplaceDirection direction)
    {
        if (string.IsNullOrEmpty(source))
        {
            return source;
        }

        if (plan.IsEmpty || plan.IsInvalid)
        {
            return source;
        }

        // A null replacement deletes the matched text.
        replacement ??= string.Empty;

        // In pattern mode the replacement is regex substitution text, so $1 refers to the first
        // wildcard group and a literal dollar needs $$; literal mode inserts the replacement as
        // typed.
        if (plan.UsesPatterns)
        {
            return ApplyPattern(source, plan, replacement, count, direction);
        }

        return ApplyLiteral(source, plan.Original, replacement, count, direction, plan.Anchor);
    }

    private static string ApplyPattern(
        string source,
        FindReplacePlan plan,
        string replacement,
        FindReplaceMatchCount count,
        FindReplaceDirection direction)
    {
        try
        {
            // All ignores direction because every match is replaced. First left-to-right replaces
            // the earliest match, and First right-to-left uses the reversed regex to take the
            // rightmost one; any other combination leaves the source unchanged. Example: find
            // IMG_### with replacement P-$1 turns IMG_042.jpg into P-042.jpg.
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
            // Pattern got slow on this input — short-circuit to original and let the
            // surface keep running. The live preview will simply not show a match this
            // pass.
            return source;
        }
    }

    private static string ReplaceFirstRightToLeft(string source, Regex rtl, string replacement)
    {
        // A RightToLeft regex scans from the end, so the first match it returns is the rightmost
        // one in the string.
        Match match = rtl.Match(source);
        if (!match.Success)
        {
            return source;
        }

        // Match.Result() substitutes $N / ${name} groups.
        string substituted = match.Result(replacement);
        // Splices the prefix, the expanded replacement and the suffix; e.g. pattern # on a1b2 with
        // replacement X gives a1bX.
        return string.Concat(source.AsSpan(0, match.Index), substituted.AsSpan(), source.AsSpan(match.Index + match.Length));
    }

    private static string ApplyLiteral(
        string source,
        string find,
        string replacement,
        FindReplaceMatchCount count,
        FindReplaceDirection direction,
        FindReplaceAnchor anchor)
    {
        if (string.IsNullOrEmpty(find))
        {
            return source;
        }

        // Anchors take precedence over count and direction: only a prefix or suffix is replaced,
        // at most once. Comparison is ordinal, so unlike pattern mode it is case-sensitive.
        // Example: find IMG_ at Start on IMG_IMG_1 with replacement P gives PIMG_1.
        if (anchor == FindReplaceAnchor.Start)
        {
            if (!source.StartsWith(find, StringComparison.Ordinal))
            {
                return source;
            }

            return string.Concat(replacement.AsSpan(), source.AsSpan(find.Length));
        }

        if (anchor == FindReplaceAnchor.End)
        {
            if (!source.EndsWith(find, StringComparison.Ordinal))
            {
                return source;
            }

            return string.Concat(source.AsSpan(0, source.Length - find.Length), replacement.AsSpan());
        }

        if (count == FindReplaceMatchCount.All)
        {
            return source.Replace(find, replacement, StringComparison.Ordinal);
        }

        // For First, direction picks the earliest or the latest occurrence; e.g. find a with
        // replacement b on a_a_a gives b_a_a left-to-right and a_a_b right-to-left.
        int index = direction == FindReplaceDirection.LeftToRight
            ? source.IndexOf(find, StringComparison.Ordinal)
            : source.LastIndexOf(find, StringComparison.Ordinal);

        if (index < 0)
        {
            return source;
        }

        return string.Concat(
            source.AsSpan(0, index),
            replacement.AsSpan(),
            source.AsSpan(index + find.Length));
    }

    private static FindReplacePlan CompileCore(
        string findPattern,
        bool usePatterns,
        FindReplaceAnchor anchor)
    {
        // Empty find text yields an empty plan, which Apply treats as a no-op, and no regex is
        // built.
        if (string.IsNullOrEmpty(findPattern))
        {
            return new FindReplacePlan { Original = findPattern, UsesPatterns = usePatterns, Anchor = anchor };
        }

        // Literal plans carry no regex; Apply searches for Original directly.
        if (!usePatterns)
        {
            return new FindReplacePlan { Original = findPattern, UsesPatterns = false, Anchor = anchor };
        }

        (string regexSource, string? error) = BuildRegexPattern(findPattern);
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

        // Anchors are added after translation so they stay regex metacharacters instead of being
        // escaped as literals.
        if (anchor == FindReplaceAnchor.Start)
        {
            regexSource = "^" + regexSource;
        }
        else if (anchor == FindReplaceAnchor.End)
        {
            regexSource += "$";
        }

        try
        {
            // Pattern mode ignores case using invariant rules, so IMG_### also matches img_042.
            const RegexOptions opts = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
            var forward = new Regex(regexSource, opts, RegexTimeout);
            // Both directions are compiled up front with the same timeout, so switching direction
            // never recompiles.
            var rtl = new Regex(regexSource, opts | RegexOptions.RightToLeft, RegexTimeout);
            return new FindReplacePlan
            {
                Original = findPattern,
                UsesPatterns = true,
                Anchor = anchor,
                Regex = forward,
                RegexRtl = rtl,
            };
        }
        catch (ArgumentException ex)
        {
            // Construction errors become an invalid plan rather than an exception, so the preview
            // keeps showing the source name.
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
    /// Translate the wildcard-style pattern into a regex source string. Literal chunks are
    /// escaped via <see cref="Regex.Escape(string)"/>; the special tokens expand into
    /// counted capture groups.
    /// </summary>
    internal static (string regexSource, string? error) BuildRegexPattern(string pattern)
    {
        var sb = new StringBuilder();
        var literal = new StringBuilder();

        // Literal characters accumulate here and are escaped as one chunk whenever a token starts
        // or the pattern ends.
        void Flush()
        {
            if (literal.Length == 0)
            {
                return;
            }

            sb.Append(Regex.Escape(literal.ToString()));
            literal.Clear();
        }

        int i = 0;
        while (i < pattern.Length)
        {
            char c = pattern[i];

            // A backslash makes the next character literal whatever it is, so \# matches a hash
            // and \. matches a dot. A trailing lone backslash is reported as an error and produces
            // no regex.
            if (c == '\\')
            {
                if (i + 1 >= pattern.Length)
                {
                    return (string.Empty, "Dangling escape '\\' at end of pattern");
                }

                literal.Append(pattern[i + 1]);
                i += 2;
                continue;
            }

            // A run of the same token collapses into one capture group. For example, IMG_##*\.jpg
            // becomes IMG_(\d{2})(.*?)\.jpg, while an unescaped . becomes (.{1}).
            if (c == '#' || c == '?' || c == '.')
            {
                Flush();
                int run = 0;
                while (i < pattern.Length && pattern[i] == c)
                {
                    run++;
                    i++;
                }

                sb.Append('(');
                sb.Append(c switch
                {
                    '#' => @"\d",
                    '?' => @"\p{L}",
                    _ => ".",
                });
                sb.Append('{').Append(run).Append('}');
                sb.Append(')');
                continue;
            }

            if (c == '*')
            {
                Flush();
                // Every * becomes its own lazy group, taking the shortest span that still lets the
                // rest of the pattern match; neighbouring stars are not merged.
                sb.Append("(.*?)");
                i++;
                continue;
            }

            literal.Append(c);
            i++;
        }

        Flush();
        return (sb.ToString(), null);
    }
}
