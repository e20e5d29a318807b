/*
 * Turns typed aggregation codes into canonical form and tests whether a code is canonical.
 * Normalize strips separators, folds to uppercase, maps look-alike letters through the rules table
 * and drops anything outside Charset. IsCanonical only checks length and membership. Every mapped
 * value (8, 1, 0, 5, V) is itself in Charset, so IsCanonical(Normalize(x)) comes down to whether
 * exactly eight glyphs survive.
 */
using System.Text;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk
{
    /// <summary>
    /// Normalization helpers for the 8-character human-entered aggregation
    /// key the kiosk validates. The printed form is read off a thermal
    /// string, typed into a kiosk with an eyeballed keyboard, and entered
    /// as loose ASCII (typically uppercase, no separators). The glyphs
    /// B I L O S U are excluded from the charset so a misread of
    /// '0'/'O', '1'/'I'/'L', '8'/'B' or '5'/'S' cannot occur in a freshly issued key.
    /// </summary>
    public static class KioskAggKey
    {
        /// <summary>
        /// Canonical stored charset — uppercase digits and letters minus B/I/L/O/S/U.
        /// Every validated key is a sequence of exactly <see cref="Length"/>
        /// characters drawn from this set.
        /// </summary>
        public const string Charset = "0123456789ACDEFGHJKMNPQRTVWXYZ";

        /// <summary>
        /// Length of a canonical aggregation key. Constant across the whole
        /// app — the generator emits 8, the kiosk field is capped at 8, and
        /// the printed slip leaves 8 glyph columns wide.
        /// </summary>
        public const int Length = 8;

        /// <summary>
        /// Glyph normalization table. Applied during validation so the kiosk
        /// accepts the same loose forms a shop typist would see on the slip
        /// (e.g. "cv9r" still resolves). The map is deliberately small and
        /// deterministic — every pre-normalization glyph maps to exactly
        /// one canonical glyph, so the lookup is not order-sensitive.
        /// </summary>
        public static readonly IReadOnlyDictionary<char, char> NormalizationRules = new Dictionary<char, char>
        {
            ['B'] = '8',
            ['I'] = '1',
            ['L'] = '1',
            ['O'] = '0',
            ['S'] = '5',
            ['U'] = 'V',
        };

        /// <summary>
        /// Uppercase and apply <see cref="NormalizationRules"/>. Drops any
        /// character that is not a member of <see cref="Charset"/> —
        /// hyphens, spaces, quotes, all fall on the floor so "ac4-nm2rv"
        /// normalizes to "AC4NM2RV". Returns the
        /// empty string when <paramref name="raw"/> is null or whitespace so
        /// the caller can branch on length-zero rather than null-check.
        /// </summary>
        public static string Normalize(string raw)
        {
            // Null, empty and all-whitespace input return early here, so the loop never sees a
            // null string.
            if (string.IsNullOrWhiteSpace(raw))
            {
                return string.Empty;
            }

            var sb = new StringBuilder(raw.Length);
            foreach (var c in raw)
            {
                // Whitespace, hyphens and underscores are thrown away before any case folding or
                // table lookup.
                if (char.IsWhiteSpace(c) || c == '-' || c == '_')
                {
                    continue;
                }

                // The rules table is keyed by uppercase letters, so input must be folded first.
                // For example, "b" becomes "B" and then '8'.
                var upper = char.ToUpperInvariant(c);
                if (NormalizationRules.TryGetValue(upper, out var mapped))
                {
                    sb.Append(mapped);
                    continue;
                }

                // Anything else outside Charset, such as punctuation or accented letters, is
                // dropped without error. For example, "ab0-ls" becomes "A8015", which then fails
                // IsCanonical on length.
                if (Charset.IndexOf(upper) >= 0)
                {
                    sb.Append(upper);
                }
            }

            // The result may be shorter or longer than eight glyphs, because nothing here pads or
            // truncates it.
            return sb.ToString();
        }

        /// <summary>
        /// True when <paramref name="code"/> is a within-app canonical key:
        /// exactly <see cref="Length"/> glyphs, every one in <see cref="Charset"/>.
        /// The kiosk's "Aggregate" vs "Legacy" routing decision is just this
        /// test; legacy free-text keys (the historical 8-char Slug) fail it
        /// and land on the text-only slip renderer.
        /// </summary>
        public static bool IsCanonical(string code)
        {
            // Length is checked before the character loop, so "AC4NM2R" (seven glyphs) fails at
            // once.
            if (string.IsNullOrEmpty(code) || code.Length != Length)
            {
                return false;
            }

            // This method does not normalize. Lowercase "ac4nm2rv" fails because 'a' is not in
            // Charset, so callers accepting loose input must run Normalize first.
            foreach (var c in code)
            {
                if (Charset.IndexOf(c) < 0)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
