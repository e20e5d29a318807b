/*
 * Builds export sub-paths by substituting sanitised group names and an export timestamp into
 * template placeholders, and gives leaf names unique -N suffixes within one export. Resolve
 * sanitises the category values once, then rewrites each placeholder match. Disambiguate records
 * every name it hands out in the caller's set, so the same set must be passed for all files of one
 * destination. SanitiseSegment and IsInvalid keep each substituted value to a single path segment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Resolves the per-group destination template (e.g. <c>{product_cat_parent}/{product_cat}/{timestamp}</c>)
/// into a relative path.
///
/// Tokens:
/// <list type="bullet">
/// <item><c>{timestamp}</c> — <c>yyyy-MM-dd_HHmmss</c> captured at export start</item>
/// <item><c>{product_cat}</c> — category name</item>
/// <item><c>{product_cat_parent}</c> — parent category name</item>
/// </list>
///
/// A token may carry a colon-suffixed segment: <c>{product_cat:prefix-$0}</c>. The segment is
/// emitted with <c>$0</c> replaced by the token's value; an empty value yields an empty segment.
///
/// Default sanitisation: directory separators (<c>\\</c>, <c>/</c>), reserved Windows
/// filesystem chars (<c>&lt;&gt;:&quot;|?*</c>) and ASCII control characters are replaced with
/// underscore <c>_</c>. Each segment is limited to 64 chars.
/// </summary>
public static class LabelDestinationTemplate
{
    /// <summary>
    /// Hard limit per substituted segment. Anything longer is truncated.
    /// </summary>
    private const int MaxSegmentLength = 64;

    /// <summary>The default per-row timestamp token (kept here so callers don't hardcode strings).</summary>
    public const string TimestampPlaceholder = "{timestamp}";

    /// <summary>
    /// Separators and reserved characters; control characters below space are handled separately in
    /// IsInvalid.
    /// </summary>
    private static readonly char[] InvalidPathChars = new[]
    {
        '/', '\\', ':', '*', '?', '"', '<', '>', '|',
    };

    /// <summary>
    /// Match <c>{name}</c> or <c>{name:segment}</c>. Names are
    /// case-insensitive and limited to <c>[a-z_][a-z0-9_]*</c>. An unknown name is passed
    /// through verbatim so a typo'd token stays visible rather than silently vanishing.
    /// </summary>
    private static readonly Regex PlaceholderRegex = new(
        @"\{(?<name>[a-z_][a-z0-9_]*)(?::(?<segment>[^{}]*))?\}",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// Compose the destination relative path for <paramref name="group"/> using
    /// <paramref name="template"/>. Unknown tokens fall through unchanged.
    /// </summary>
    public static string Resolve(string template, LabelGroup group, DateTime stamp)
    {
        if (string.IsNullOrEmpty(template))
        {
            return string.Empty;
        }

        if (group is null)
        {
            throw new ArgumentNullException(nameof(group));
        }

        // Only the substituted values are sanitised; slashes written in the template itself, or
        // inside a qualifier, remain path separators.
        string stampText = stamp.ToString("yyyy-MM-dd_HHmmss", CultureInfo.InvariantCulture);
        string catName = SanitiseSegment(group.CategoryName);
        string parentName = SanitiseSegment(group.ParentName);

        return PlaceholderRegex.Replace(template, m =>
        {
            // Names are lowered so {Product_Cat} resolves like {product_cat}.
            string name = m.Groups["name"].Value.ToLowerInvariant();
            string? qualifier = m.Groups["segment"].Success ? m.Groups["segment"].Value : null;

            // Example: {product_cat_parent}/{product_cat:cat-$0} with parent Cards and category
            // Red/Blue resolves to Cards/cat-Red_Blue; an empty category yields Cards/.
            string? raw = name switch
            {
                "timestamp" => stampText,
                "product_cat" => catName,
                "product_cat_parent" => parentName,
                _ => (string?)null,
            };

            if (raw is null)
            {
                return m.Value; // unknown token: surface every typo in the resulting path
            }

            if (qualifier is null)
            {
                return raw;
            }

            // An empty value drops the whole qualifier text. Otherwise every $0 in it becomes the
            // value, and the expanded text is not truncated to 64 characters.
            if (string.IsNullOrEmpty(raw))
            {
                return string.Empty;
            }

            // The segment text is a template; $0 stands for the token's value.
            return qualifier.Replace("$0", raw);
        });
    }

    /// <summary>
    /// Returns <paramref name="leafName"/> if it is not yet assigned; otherwise the first free
    /// name with a <c>-N</c> suffix (N from 2) placed before the file extension.
    /// </summary>
    public static string Disambiguate(string leafName, ISet<string> alreadyAssigned)
    {
        if (alreadyAssigned is null)
        {
            throw new ArgumentNullException(nameof(alreadyAssigned));
        }

        // An empty name is returned without being recorded.
        if (string.IsNullOrEmpty(leafName))
        {
            return leafName;
        }

        // Add both tests and reserves the name, so the set is mutated; equality follows the set's
        // own comparer.
        if (alreadyAssigned.Add(leafName))
        {
            return leafName;
        }

        // Only the last extension is split off: label.docx taken twice gives label-2.docx, then
        // label-3.docx, and a.tar.gz gives a.tar-2.gz.
        string ext = Path.GetExtension(leafName);
        string stem = Path.GetFileNameWithoutExtension(leafName);

        for (int i = 2; i < int.MaxValue; i++)
        {
            string candidate = stem + "-" + i.ToString(CultureInfo.InvariantCulture) + ext;
            if (alreadyAssigned.Add(candidate))
            {
                return candidate;
            }
        }

        // Unreachable in practice; int.MaxValue candidates would be exhausted first.
        return leafName;
    }

    /// <summary>
    /// Replace invalid path chars with <c>_</c>, trim leading/trailing whitespace, and
    /// truncate to <see cref="MaxSegmentLength"/>. Empty input returns empty.
    /// </summary>
    internal static string SanitiseSegment(string? raw)
    {
        if (string.IsNullOrEmpty(raw))
        {
            return string.Empty;
        }

        var sb = new StringBuilder(raw.Length);
        foreach (char c in raw)
        {
            sb.Append(IsInvalid(c) ? '_' : c);
        }

        // Trim runs after replacement, so only surrounding whitespace is removed: '  Red/Blue '
        // becomes Red_Blue, and inner spaces stay.
        string trimmed = sb.ToString().Trim();
        if (trimmed.Length > MaxSegmentLength)
        {
            // Cut to the first 64 characters after trimming.
            trimmed = trimmed.Substring(0, MaxSegmentLength);
        }

        return trimmed;
    }

    private static bool IsInvalid(char c)
    {
        // Characters below space are the ASCII control range 0x00 to 0x1F, including tab and
        // newline.
        if (c < ' ')
        {
            return true;
        }

        foreach (char invalid in InvalidPathChars)
        {
            if (c == invalid)
            {
                return true;
            }
        }

        return false;
    }
}
