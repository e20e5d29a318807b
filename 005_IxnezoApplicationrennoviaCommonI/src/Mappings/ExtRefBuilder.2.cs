using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Integration.Mappings;

/// <summary>
/// Builds and parses WordPress external refs in the canonical
/// <c>{entityType}|{wpId}</c> form (e.g. <c>product_category|62</c>,
/// <c>global_property|attr:2</c>).
/// </summary>
public static class ExtRefBuilder
{
    /// <summary>Entity-type discriminator for product categories.</summary>
    public const string TypeProductCategory = "product_category";
    /// <summary>Entity-type discriminator for products.</summary>
    public const string TypeProduct = "product";
    /// <summary>Entity-type discriminator for global properties (opaque payload form).</summary>
    public const string TypeGlobalProperty = "global_property";
    /// <summary>Entity-type discriminator for medias.</summary>
    public const string TypeMedia = "media";
    /// <summary>Entity-type discriminator for media categories.</summary>
    public const string TypeMediaCategory = "media_category";
    /// <summary>Entity-type discriminator for orders.</summary>
    public const string TypeOrder = "order";
    /// <summary>Entity-type discriminator for order items.</summary>
    public const string TypeOrderItem = "order_item";

    /// <summary>Plugin discriminator for global-property attribute rows.</summary>
    public const string KindAttribute = "attr";
    /// <summary>Plugin discriminator for global-property term rows.</summary>
    public const string KindTerm = "term";

    /// <summary>Builds a canonical ext_ref string for entities whose id is a plain INT.</summary>
    /// <param name="entityType">One of <see cref="TypeProductCategory"/>, <see cref="TypeMedia"/>, etc.</param>
    /// <param name="wpId">Positive PMNF id.</param>
    /// <returns>Canonical wire form.</returns>
    public static string Encode(string entityType, long wpId)
    {
        return $"{entityType}|{wpId}";
    }

    /// <summary>Builds a global-property attribute ext_ref (payload form).</summary>
    /// <param name="kind">Attribute or term.</param>
    /// <param name="id">Positive id.</param>
    /// <returns>Canonical wire form, e.g. <c>global_property|attr:2</c>.</returns>
    public static string EncodeGlobalProperty(GlobalPropertyKindEnum kind, long id)
    {
        string kindToken = kind == GlobalPropertyKindEnum.Attribute ? KindAttribute : KindTerm;
        return $"{TypeGlobalProperty}|{kindToken}:{id}";
    }

    /// <summary>Parses a wire ext_ref into its discriminator + id pair.</summary>
    /// <param name="extRef">Raw value off the wire; may be null or non-canonical.</param>
    /// <param name="parsed">Parsed value; <c>default</c> on parse failure.</param>
    /// <returns><c>true</c> when the input matched the canonical <c>type|id(:kind)?</c> form.</returns>
    public static bool TryDecode(string? extRef, out ExtRefDto parsed)
    {
        parsed = default!;
        if (string.IsNullOrEmpty(extRef)) return false;

        int separator = extRef.IndexOf('|');
        if (separator <= 0 || separator == extRef.Length - 1) return false;

        string type = extRef[..separator];
        string rest = extRef[(separator + 1)..];

        if (type == TypeGlobalProperty)
        {
            int kindSeparator = rest.IndexOf(':');
            if (kindSeparator <= 0 || kindSeparator == rest.Length - 1) return false;
            string kindToken = rest[..kindSeparator];
            if (kindToken != KindAttribute && kindToken != KindTerm) return false;
            if (!long.TryParse(rest[(kindSeparator + 1)..], out long id)) return false;
            parsed = new ExtRefDto(type, id, kindToken);
            return true;
        }

        if (!long.TryParse(rest, out long plainId)) return false;
        parsed = new ExtRefDto(type, plainId);
        return true;
    }

    /// <summary>
    /// Returns just the numeric id from a canonical wire ext_ref when its discriminator matches
    /// <paramref name="expectedType"/>; returns 0 on parse failure or type mismatch.
    /// </summary>
    /// <param name="extRef">Wire form.</param>
    /// <param name="expectedType">One of the <c>Type*</c> constants.</param>
    public static long Resolve(string? extRef, string expectedType)
    {
        if (!TryDecode(extRef, out ExtRefDto parsed)) return 0;
        return parsed.Type == expectedType ? parsed.Id : 0;
    }
}
