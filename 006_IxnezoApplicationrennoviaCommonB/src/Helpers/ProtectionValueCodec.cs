/*
 * Turns the password, role and user-ID inputs of a protection rule into one string and back.
 * Encode writes at most three tagged segments, always in password, role, user order. It writes a
 * segment only for a method enabled in the mask whose list is non-empty. Decode splits on ';' and
 * then ',' and undoes the per-item escaping of EscapeItem through UnescapeItem. The Base64
 * alphabet contains neither delimiter, so an escaped item never breaks the splitting, and the
 * empty string that Encode returns for no inputs decodes to an empty payload.
 */
using System.Globalization;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Business.Helpers;

/// <summary>
/// Packs the non-numeric protection inputs - the plain access passwords, the role slugs and the direct user IDs -
/// into one rule value string.
/// </summary>
/// <remarks>
/// The string is a ;-delimited series of tagged segments, only ever emitted when its set is non-empty, so a rule
/// carries exactly the input it uses and nothing else, e.g. "p=x,y;r=customer" (passwords and roles), "r=role1;u=5,7"
/// (roles and users), "u=2" (users only). Items are joined with ',' and, should an item be empty or contain one of the
/// delimiters ';' or ',', it falls back to a Base64-marked form ('b64:' prefix) so every character is representable;
/// well-formed items take the plain form and stay readable.
/// Decoding is lenient: an unrecognized segment or non-numeric user ID is skipped, never thrown on, and an empty
/// value decodes to an empty payload.
/// </remarks>
public static class ProtectionValueCodec
{
    private const string PasswordSegmentPrefix = "p=";
    private const string RoleSegmentPrefix     = "r=";
    private const string UserSegmentPrefix     = "u=";
    private const string Base64Marker          = "b64:";

    /// <summary>
    /// The decoded non-numeric access inputs of a protection rule value.
    /// </summary>
    public sealed class Payload
    {
        /// <summary>The plain access passwords, in the order they were stored.</summary>
        public IReadOnlyList<string> Passwords { get; init; } = Array.Empty<string>();
        /// <summary>The role slugs, in the order they were stored.</summary>
        public IReadOnlyList<string> Roles     { get; init; } = Array.Empty<string>();
        /// <summary>The direct user IDs, in the order they were stored.</summary>
        public IReadOnlyList<long>   UserIds   { get; init; } = Array.Empty<long>();
    }

    /// <summary>
    /// Encodes the non-empty inputs for the methods enabled in the given method mask into a rule value string.
    /// </summary>
    /// <param name="methods">The enabled methods; only the relevant input sets are emitted.</param>
    /// <param name="payload">The inputs to encode.</param>
    /// <returns>The encoded value, or the empty string when every input is empty.</returns>
    public static string Encode(ProtectionMethods methods, Payload payload)
    {
        ArgumentNullException.ThrowIfNull(payload);

        var segments = new List<string>(3);

        // Inputs for a disabled method are dropped even when present: with only Role set,
        // roles ["customer"] and users [5] encode to "r=customer".
        if ((methods & ProtectionMethods.Password) != 0 && payload.Passwords.Count > 0)
            segments.Add(PasswordSegmentPrefix + string.Join(',', payload.Passwords.Select(EscapeItem)));

        if ((methods & ProtectionMethods.Role) != 0 && payload.Roles.Count > 0)
            segments.Add(RoleSegmentPrefix + string.Join(',', payload.Roles.Select(EscapeItem)));

        if ((methods & ProtectionMethods.User) != 0 && payload.UserIds.Count > 0)
            segments.Add(UserSegmentPrefix + string.Join(',', payload.UserIds.Select(id => id.ToString(CultureInfo.InvariantCulture))));

        // No emitted segment joins to the empty string, which is what a rule with no stored inputs
        // holds.
        return string.Join(';', segments);
    }

    /// <summary>
    /// Decodes a rule value string into its three inputs, leniently: unknown segments and unparsable user IDs are
    /// skipped, and an empty value yields an empty payload.
    /// </summary>
    /// <param name="value">The stored rule value, possibly empty.</param>
    /// <returns>The decoded inputs.</returns>
    public static Payload Decode(string? value)
    {
        if (string.IsNullOrEmpty(value))
            return new Payload();

        var passwords = new List<string>();
        var roles     = new List<string>();
        var userIds   = new List<long>();

        // RemoveEmptyEntries tolerates stray separators as in ";r=a;;". A repeated tag appends, so
        // "r=a;r=b" yields roles a and b, and segment order does not matter.
        foreach (var segment in value.Split(';', StringSplitOptions.RemoveEmptyEntries))
        {
            if (segment.StartsWith(PasswordSegmentPrefix, StringComparison.Ordinal))
            {
                // Empty pieces from ",," are dropped here, yet an empty password is not lost:
                // Encode writes it as "b64:" with no data, which is non-empty and unescapes to the
                // empty string.
                foreach (var raw in segment[PasswordSegmentPrefix.Length..].Split(','))
                    if (raw.Length != 0) passwords.Add(UnescapeItem(raw));
            }
            else if (segment.StartsWith(RoleSegmentPrefix, StringComparison.Ordinal))
            {
                foreach (var raw in segment[RoleSegmentPrefix.Length..].Split(','))
                    if (raw.Length != 0) roles.Add(UnescapeItem(raw));
            }
            else if (segment.StartsWith(UserSegmentPrefix, StringComparison.Ordinal))
            {
                foreach (var raw in segment[UserSegmentPrefix.Length..].Split(',', StringSplitOptions.RemoveEmptyEntries))
                    if (long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id))
                        userIds.Add(id);
            }
        }

        // Each payload gets its own freshly built lists, in stored order.
        return new Payload { Passwords = passwords, Roles = roles, UserIds = userIds };
    }

    /// <summary>
    /// Returns a value indicating if the item may take the plain form, i.e. it is non-empty, free of the '&#59;' and
    /// '&#44;' delimiters and does not begin with the Base64 marker; an unsafe item is stored in the Base64-marked form instead.
    /// </summary>
    /// <param name="item">The item to test.</param>
    /// <returns>True when the plain form is safe; otherwise false.</returns>
    public static bool IsItemSafe(string item) => !string.IsNullOrEmpty(item) && item.IndexOfAny([';', ',']) < 0
        && !item.StartsWith(Base64Marker, StringComparison.Ordinal);

    /// <summary>
    /// Escapes a single item, using the plain form when safe, otherwise the Base64-marked form.
    /// </summary>
    /// <param name="item">The item to escape.</param>
    /// <returns>The escaped item.</returns>
    private static string EscapeItem(string item) =>
        IsItemSafe(item)
            ? item
            : Base64Marker + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(item));

    /// <summary>
    /// Unescapes a single item, recognizing the Base64-marked form.
    /// </summary>
    /// <param name="raw">The raw item to unescape.</param>
    /// <returns>The original item.</returns>
    private static string UnescapeItem(string raw)
    {
        if (!raw.StartsWith(Base64Marker, StringComparison.Ordinal))
            return raw;

        try
        {
            // Example: "a,b" is stored as "b64:YSxi" and decodes back to "a,b".
            return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(raw[Base64Marker.Length..]));
        }
        catch (FormatException)
        {
            // Text after the marker that is not valid Base64 comes back whole, marker included, so
            // decoding never fails on it.
            return raw;
        }
    }
}
