using System.Collections.Concurrent;
using System.Text;
using System.Text.RegularExpressions;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services
{
    /// <summary>
    /// Glob-style filter matching: the pattern is wrapped
    /// as <c>.*{pattern}.*</c> with <c>*</c> -> <c>.*</c>, <c>?</c> -> <c>.</c>, all
    /// other characters escaped literally; matching is case-insensitive. An empty or
    /// whitespace-only pattern matches everything. Regexes are cached per pattern.
    /// </summary>
    public static class WildcardMatcher
    {
        private static readonly ConcurrentDictionary<string, Regex> _cache = new();

        public static bool IsMatch(string? value, string? pattern)
        {
            // This test comes before the null check on value, so a blank pattern matches even a
            // null value.
            if (string.IsNullOrWhiteSpace(pattern)) return true;
            if (value is null) return false;

            // The cache is keyed on the exact pattern text and never evicted, so each distinct
            // pattern keeps a compiled regex.
            var rx = _cache.GetOrAdd(pattern, BuildRegex);
            return rx.IsMatch(value);
        }

        private static Regex BuildRegex(string pattern)
        {
            var sb = new StringBuilder(pattern.Length + 8);
            // Leading and trailing ".*" turn the pattern into a contains-match: "ab?d" matches
            // "xxABcDyy".
            sb.Append(".*");
            foreach (var c in pattern)
            {
                switch (c)
                {
                    case '*':
                        sb.Append(".*");
                        break;
                    case '?':
                        sb.Append('.');
                        break;
                    default:
                        // Each character is escaped one at a time, so regex metacharacters such as
                        // "." or "[" match only themselves.
                        sb.Append(Regex.Escape(c.ToString()));
                        break;
                }
            }
            sb.Append(".*");

            return new Regex(sb.ToString(),
                RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
        }
    }
}
