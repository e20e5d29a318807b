namespace Ixnezo.Application.rennovia.Common.Business.Helpers;

/// <summary>
/// Static catalogue of the role slugs that the print-manufacture plugin's role picker knows
/// about out of the box. WP roles are dynamic at runtime — installing WooCommerce adds
/// <c>customer</c>/<c>shop_manager</c>, B2B plugins add their own — so the WP plugin reports
/// its own live list as the authority. This static catalogue covers the .NET-side picker
/// on a cold cache and the diagnostic CLI when the network is unavailable.
///
/// Slugs are the database keys WP uses internally, which are stable across locales and
/// branding. Display labels are not stored here — they round-trip through the WP plugin so
/// site owners can branding-rename "Editor" → "Reviewer" without this constant going stale.
/// </summary>
public static class KnownAvailableRoles
{
    /// <summary>
    /// WP core. Always present in any WP install — these are not optional plugin tables.
    /// </summary>
    public static readonly IReadOnlyList<string> WordPressCore = new[]
    {
        "administrator",
        "editor",
        "author",
        "contributor",
        "subscriber",
    };

    /// <summary>
    /// WooCommerce-registered roles. Present only when WooCommerce is active.
    /// </summary>
    public static readonly IReadOnlyList<string> WooCommerce = new[]
    {
        "customer",
        "shop_manager",
    };

    /// <summary>
    /// Well-known third-party additions that the role editor commonly sees when their host
    /// plugin is installed. Listed for the cache-cold case where the WP plugin endpoint
    /// hasn't responded yet — operators with these plugins will find the role picker
    /// surfacing them without waiting for the live <c>available-roles</c> response.
    /// </summary>
    public static readonly IReadOnlyList<string> Common = new[]
    {
        "wholesale_customer",
        "b2b_customer",
        "vip_customer",
    };

    /// <summary>
    /// All known slugs in a single flat list. Useful for diagnostic dumps and for the cold-
    /// cache UI fallback. Order is stable: core → WooCommerce → common.
    /// </summary>
    public static IEnumerable<string> AllKnown()
    {
        // Lazy iterator: each enumeration reads the three lists again, and a slug that appears in
        // more than one list is returned more than once.
        foreach (var r in WordPressCore) yield return r;
        foreach (var r in WooCommerce) yield return r;
        foreach (var r in Common) yield return r;
    }
}
