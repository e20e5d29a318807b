/*
 * Holds three fixed, read-only lists of role slugs and streams them in order: core roles first,
 * then shop roles, then the extra ones.
 */
namespace Ixnezo.Application.rennovia.Common.Business.Helpers;

/// <summary>
/// Role slugs commonly available on WordPress / WooCommerce sites, known without querying a remote roles endpoint.
/// </summary>
public static class KnownAvailableRoles
{
    /// <summary>WordPress core roles.</summary>
    public static readonly IReadOnlyList<string> WordPressCore = ["administrator", "editor", "author", "contributor", "subscriber"];

    /// <summary>WooCommerce roles.</summary>
    public static readonly IReadOnlyList<string> WooCommerce = ["customer", "shop_manager"];

    /// <summary>Misc extra roles.</summary>
    public static readonly IReadOnlyList<string> Common = ["wholesale_customer", "b2b_customer", "vip_customer"];

    /// <summary>All the known role slugs, group by group.</summary>
    public static IEnumerable<string> AllKnown()
    {
        // AllKnown is lazy and re-reads the lists on each enumeration; the three lists share no
        // slug, so it yields ten distinct values.
        foreach (var s in WordPressCore) yield return s;
        foreach (var s in WooCommerce) yield return s;
        foreach (var s in Common) yield return s;
    }
}
