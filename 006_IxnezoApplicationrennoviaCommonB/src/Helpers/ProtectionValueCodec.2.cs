using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using System.Text;
using System.Globalization;

namespace Ixnezo.Application.rennovia.Common.Business.Helpers;

/// <summary>
/// Encodes and decodes the <c>OrderItem.ProtectionValue</c> string column.
///
/// The column carries whichever bits the row's <c>ProtectionMethod</c> enables, packed
/// into a single semicolon-separated payload. Calling code holds a typed list of values
/// (e.g. password strings); this codec flattens those into the file's wire shape and back.
///
/// Wire format:
///   - Password bit set    → contains a "p=" segment with comma-joined escaped passwords.
///   - Role bit set        → contains a "r=" segment with comma-joined escaped role slugs.
///   - UserId bit set      → contains a "u=" segment with comma-joined decimal ids.
///   - Combined            → segments separated by ';' in canonical order:
///                           [p=…] [r=…] [u=…]. Each segment is independently optional;
///                           decoders tolerate any subset and any order.
///
/// Defensive escaping (TD-43): each item between commas is checked for the literal-delimiter
/// characters (<c>;</c>, <c>,</c>) — if either appears, or the item is empty, it is wrapped as
/// <c>b64:&lt;base64-utf8&gt;</c> on encode and unwrapped on decode. Any item that doesn't
/// start with <c>b64:</c> is taken literally on decode.
/// </summary>
public static class ProtectionValueCodec
{
    /// <summary>Segment prefix for password values.</summary>
    private const string PasswordSegmentPrefix = "p=";

    /// <summary>Segment prefix for role values.</summary>
    private const string RoleSegmentPrefix = "r=";

    /// <summary>Segment prefix for user-id values.</summary>
    private const string UserSegmentPrefix = "u=";

    /// <summary>Marker that signals an item is base64-encoded UTF-8 (TD-43 escape). Lowercase
    /// + colon-delimited keeps it short and easy to recognise in a wire dump.</summary>
    private const string Base64Marker = "b64:";

    /// <summary>
    /// Encodes typed protection values into the wire string for the enabled methods.
    /// Value lists that are empty produce no segment even when their bit is set.
    /// </summary>
    public static string Encode(
        ProtectionMethods methods,
        Payload payload)
    {
        if (payload is null) throw new ArgumentNullException(nameof(payload));

        var segments = new List<string>(capacity: 3);

        // A set bit with an empty list writes no segment, and Decode gives back an empty list, so
        // the round trip holds.
        if ((methods & ProtectionMethods.Password) != 0 && payload.Passwords.Count > 0)
        {
            segments.Add(PasswordSegmentPrefix + string.Join(',', payload.Passwords.Select(EscapeItem)));
        }

        if ((methods & ProtectionMethods.Role) != 0 && payload.Roles.Count > 0)
        {
            segments.Add(RoleSegmentPrefix + string.Join(',', payload.Roles.Select(EscapeItem)));
        }

        if ((methods & ProtectionMethods.UserId) != 0 && payload.UserIds.Count > 0)
        {
            // Invariant culture keeps ids as plain ASCII digits, so Decode's invariant parse reads
            // them back.
            segments.Add(UserSegmentPrefix + string.Join(',', payload.UserIds.Select(id => id.ToString(CultureInfo.InvariantCulture))));
        }

        // With no segments the result is the empty string, which Decode maps to an empty Payload.
        return string.Join(';', segments);
    }

    /// <summary>
    /// Splits the wire string back into typed value lists. Empty / missing segments yield
    /// empty lists; segments without a known prefix are ignored.
    /// </summary>
    public static Payload Decode(string value)
    {
        if (string.IsNullOrEmpty(value)) return new Payload();

        var passwords = new List<string>();
        var roles = new List<string>();
        var userIds = new List<long>();

        // Split into segments first; escaped items never contain either delimiter.
        var segments = value.Split(';', StringSplitOptions.RemoveEmptyEntries);
        foreach (var segment in segments)
        {
            if (segment.StartsWith(PasswordSegmentPrefix, StringComparison.Ordinal))
            {
                foreach (var raw in segment[PasswordSegmentPrefix.Length..].Split(','))
                    if (raw.Length > 0) passwords.Add(UnescapeItem(raw));
            }
            else if (segment.StartsWith(RoleSegmentPrefix, StringComparison.Ordinal))
            {
                foreach (var raw in segment[RoleSegmentPrefix.Length..].Split(','))
                    if (raw.Length > 0) roles.Add(UnescapeItem(raw));
            }
            else if (segment.StartsWith(UserSegmentPrefix, StringComparison.Ordinal))
            {
                // Ids that do not parse are dropped silently, not reported as errors.
                foreach (var raw in segment[UserSegmentPrefix.Length..].Split(',', StringSplitOptions.RemoveEmptyEntries))
                    if (long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id))
                        userIds.Add(id);
            }
        }

        return new Payload
        {
            Passwords = passwords,
            Roles = roles,
            UserIds = userIds,
        };
    }

    /// <summary>True when an item can be written verbatim without breaking the segment
    /// or item delimiters. Used by the encoder to skip the base64 wrap on the
    /// common path.</summary>
    public static bool IsItemSafe(string item)
        => !string.IsNullOrEmpty(item) && item.IndexOfAny(new[] { ';', ',' }) < 0
           && !item.StartsWith(Base64Marker, StringComparison.Ordinal);

    private static string EscapeItem(string item)
        => IsItemSafe(item) ? item : Base64Marker + Convert.ToBase64String(Encoding.UTF8.GetBytes(item));

    private static string UnescapeItem(string raw)
    {
        // A plain item that itself starts with "b64:" is wrapped by Encode, so any item carrying
        // the marker here is an escaped one.
        if (!raw.StartsWith(Base64Marker, StringComparison.Ordinal)) return raw;
        try
        {
            // "b64:" followed by nothing decodes to the empty string, which is how an empty item
            // round-trips.
            return Encoding.UTF8.GetString(Convert.FromBase64String(raw[Base64Marker.Length..]));
        }
        catch (FormatException)
        {
            // Defensive: a malformed escape falls through to the literal value rather than
            // throwing — protects against rows where the prefix happened to collide.
            return raw;
        }
    }

    public sealed class Payload
    {
        public IReadOnlyList<string> Passwords { get; init; } = Array.Empty<string>();
        public IReadOnlyList<string> Roles { get; init; } = Array.Empty<string>();
        public IReadOnlyList<long> UserIds { get; init; } = Array.Empty<long>();
    }
}
