/*
 * Builds and parses pipe-separated cross-reference strings for shop entities: plain entities
 * encode as type|id, while global properties add a kind tag, as in global_property|attr:5.
 * TryDecode splits on the first pipe, checks each part and returns an ExtRefDto whose KindTag is
 * set only for global properties. Resolve wraps TryDecode with a type check, and all members are
 * static and stateless.
 */
namespace Ixnezo.Application.rennovia.Common.Integration.Mappings;

using Itfc.Dtos.Common;
using Itfc.Enumerations;
using System;

/// <summary>
/// Helper for constructing and parsing <c>extRef</c> scalar cross-references.
/// </summary>
/// <remarks>
/// <para>
/// <b>Format for WP entities (attr/term):</b> <c>{type}|{id}</c>
/// <br/>
/// Examples: <c>product_category|476</c>, <c>product|1247</c>, <c>global_property|attr:5</c>.
/// </para>
/// <para>
/// <b>Format for GlobalProperty:</b> <c>global_property|attr:{id}</c> or <c>global_property|term:{id}</c>.
/// </para>
/// </remarks>
public static class ExtRefBuilder
{
    public const string TypeProductCategory = "product_category";
    public const string TypeProduct = "product";
    public const string TypeGlobalProperty = "global_property";
    public const string TypeMedia = "media";
    public const string TypeMediaCategory = "media_category";
    public const string TypeOrder = "order";
    public const string TypeOrderItem = "order_item";

    public const string KindAttribute = "attr";
    public const string KindTerm = "term";

    // ---- Encoding ------------------------------------------------------

    public static string Encode(string entityType, long wpId) => $"{entityType}|{wpId}";

    /// <summary>
    /// Any kind other than Attribute is written with the term tag.
    /// </summary>
    public static string EncodeGlobalProperty(GlobalPropertyKindEnum kind, long id) =>
        $"{TypeGlobalProperty}|{(kind == GlobalPropertyKindEnum.Attribute ? KindAttribute : KindTerm)}:{id}";

    // ---- Parsing -------------------------------------------------------

    /// <summary>
    /// Parses <c>extRef</c> into type/id. For a <c>global_property</c> returns
    /// <see cref="ExtRefDto.KindTag"/> ("attr"/"term") and the corresponding numeric id;
    /// for other types <c>KindTag</c> is null and the id is the WP entity id.
    /// </summary>
    public static bool TryDecode(string extRef, out ExtRefDto parsed)
    {
        parsed = default;
        if (string.IsNullOrEmpty(extRef)) return false;

        var pipe = extRef.IndexOf('|');
        // Rejects a missing pipe (-1), an empty type (pipe at 0) and an empty id (pipe last); a
        // second pipe stays in rest and fails the numeric parse.
        if (pipe <= 0 || pipe == extRef.Length - 1) return false;

        var type = extRef.Substring(0, pipe);
        var rest = extRef.Substring(pipe + 1);

        if (type == TypeGlobalProperty)
        {
            // For rest attr:5 the colon is at 4, giving kind tag attr and id 5; an empty tag or an
            // empty id is rejected.
            var colon = rest.IndexOf(':');
            if (colon <= 0 || colon == rest.Length - 1) return false;
            var kindTag = rest.Substring(0, colon);
            if (kindTag != KindAttribute && kindTag != KindTerm) return false;
            if (!long.TryParse(rest.Substring(colon + 1), out var protoId)) return false;

            parsed = new ExtRefDto(type, protoId, kindTag);
            return true;
        }

        // Non-global types are not checked against the constants above, so any non-empty type with
        // a numeric id decodes.
        if (!long.TryParse(rest, out var id)) return false;
        parsed = new ExtRefDto(type, id, null);
        return true;
    }

    /// <summary>
    /// Convenient helper — extracts the id from <c>extRef</c> with the expected type.
    /// For a global_property returns the protoId; the caller resolves the kinded lookup itself.
    /// Returns 0 when the format does not match.
    /// </summary>
    public static long Resolve(string extRef, string expectedType)
    {
        // A zero result covers a failed decode and a wrong type, and also a well-formed reference
        // whose id is 0.
        if (!TryDecode(extRef, out var d)) return 0;
        if (d.Type != expectedType) return 0;
        return d.Id;
    }
}
