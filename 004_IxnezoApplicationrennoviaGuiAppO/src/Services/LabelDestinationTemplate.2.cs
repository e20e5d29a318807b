using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Expands the user's destination-path template into one concrete path per
/// label group.
///
/// Supported placeholders:
/// <list type="bullet">
///   <item><c>{timestamp}</c> — yyyy-MM-dd_HHmmss of the stamp passed in</item>
///   <item><c>{product_cat}</c> — current group’s <see cref="LabelGroup.CategoryName"/></item>
///   <item><c>{product_cat_parent}</c> — current group’s <see cref="LabelGroup.ParentName"/> (may be empty)</item>
///   <item>Any of the above as <c>{name:segment}</c> — emits the segment (with <c>$0</c> replaced by the value) only when that group has a value</item>
/// </list>
///
/// Sanitisation policy: replace <c>/\\:*?"&lt;&gt;|</c> and control chars
/// with <c>_</c>, trim leading/trailing whitespace, cap each segment at
/// 64 chars. Each value is sanitised independently so directory separators
/// inside the template survive but name input from the database can never
/// escape its segment.
/// </summary>
public static class LabelDestinationTemplate
{
    /// <summary>
    /// The cap applies after trimming, so a truncated value can still end in whitespace.
    /// </summary>
    private const int MaxSegmentLength = 64;

    /// <summary>The timestamp placeholder token.</summary>
    public const string TimestampPlaceholder = "{timestamp}";

    /// <summary>
    /// These are exactly the characters swapped for '_'; characters below 0x20 are handled
    /// separately in IsInvalid.
    /// </summary>
    private static readonly char[] InvalidPathChars = new[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' };

    /// <summary>
    /// Names must start with a letter or underscore. Segments can't hold braces, so "{a:{b}}"
    /// doesn't parse as one placeholder.
    /// </summary>
    private static readonly Regex PlaceholderRegex = new(
        @"\{(?<name>[a-z_][a-z0-9_]*)(?::(?<segment>[^{}]*))?\}",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// Resolves <paramref name="template"/> for a single group at a given birth-stamp.
    /// Returns an empty string when the template is null/empty so callers can detect the
    /// "derive from source file" case without an exception path.
    /// </summary>
    public static string Resolve(string template, LabelGroup group, DateTime stamp)
    {
        // This is checked before the null group check, so an empty template with a null group
        // returns empty without throwing.
        if (string.IsNullOrEmpty(template)) return string.Empty;
        if (group is null) throw new ArgumentNullException(nameof(group));

        // One stamp is used for every placeholder in this template, so repeated {timestamp} tokens
        // agree.
        string stampText = stamp.ToString("yyyy-MM-dd_HHmmss", CultureInfo.InvariantCulture);
        // Values are sanitised here but the template itself is not, so '/' in the template still
        // splits directories.
        string catName = SanitiseSegment(group.CategoryName);
        string parentName = SanitiseSegment(group.ParentName);

        return PlaceholderRegex.Replace(template, m =>
        {
            // Names match case-insensitively: {Product_Cat} resolves like {product_cat}.
            string name = m.Groups["name"].Value.ToLowerInvariant();
            string? segment = m.Groups["segment"].Success ? m.Groups["segment"].Value : null;

            string? raw = name switch
            {
                "timestamp" => stampText,
                "product_cat" => catName,
                "product_cat_parent" => parentName,
                _ => null,
            };
            if (raw is null)
            {
                // Unknown placeholder — leave it intact.
                return m.Value;
            }

            // Conditional segment: only emit if the value is non-empty.
            if (segment is null) return raw;
            // A conditional segment drops out entirely for an empty value. For example,
            // "{product_cat_parent:$0/}" gives "Tools/" or nothing.
            if (string.IsNullOrEmpty(raw)) return string.Empty;

            // Allow "($0)" style decoration — $0 substitutes the raw value.
            return segment.Replace("$0", raw);
        });
    }

    /// <summary>
    /// Disambiguates a leaf filename by appending <c>-2</c>, <c>-3</c>… when the
    /// path has already been claimed by a previous group. Returns the original
    /// segment when no collision exists. The caller is responsible for splitting
    /// the path, swapping just the filename, and rejoining.
    /// </summary>
    public static string Disambiguate(string leafName, ISet<string> alreadyAssigned)
    {
        // Add both checks for the name and claims it, so every return leaves the returned name in
        // the set.
        if (alreadyAssigned is null) throw new ArgumentNullException(nameof(alreadyAssigned));
        if (string.IsNullOrEmpty(leafName)) return leafName;

        // The first claimant keeps its name unchanged.
        if (alreadyAssigned.Add(leafName)) return leafName;

        // Case sensitivity is governed by the comparer of the set passed in;
        // here we just generate candidates.
        string ext = Path.GetExtension(leafName);
        // Numbering is put before the extension. For example, "a.xlsx" taken gives "a-2.xlsx",
        // then "a-3.xlsx".
        string stem = Path.GetFileNameWithoutExtension(leafName);
        for (int n = 2; n < int.MaxValue; n++)
        {
            // A candidate that an earlier group claimed directly is skipped, so numbers can have
            // gaps.
            string candidate = $"{stem}-{n.ToString(CultureInfo.InvariantCulture)}{ext}";
            if (alreadyAssigned.Add(candidate)) return candidate;
        }
        // 2 billion+ collisions — bail out and let the OS deal with it.
        return leafName;
    }

    /// <summary>
    /// Internal for unit tests. Strips invalid path characters, control characters,
    /// and excess length from a single segment (NOT a full path — caller must
    /// sanitise each segment independently to preserve separators).
    /// </summary>
    internal static string SanitiseSegment(string? raw)
    {
        // Null and empty both become empty, which drives the conditional-segment rule in Resolve.
        if (string.IsNullOrEmpty(raw)) return string.Empty;

        var sb = new StringBuilder(raw.Length);
        foreach (char c in raw)
        {
            sb.Append(IsInvalid(c) ? '_' : c);
        }
        // Trim runs after replacement, so an invalid character replaced by '_' at an edge is never
        // trimmed.
        string result = sb.ToString().Trim();
        if (result.Length > MaxSegmentLength) result = result[..MaxSegmentLength];
        return result;
    }

    private static bool IsInvalid(char c)
    {
        // This catches only C0 controls; DEL (0x7F) and other Unicode controls pass through.
        if (c < 0x20) return true; // control chars
        foreach (var bad in InvalidPathChars)
        {
            if (c == bad) return true;
        }
        return false;
    }
}
