/*
 * Maps print statuses to fixed hyphenated wire strings and back, treating anything unrecognised in
 * either direction as Pending.
 */
namespace Ixnezo.Application.rennovia.Common.Integration.Mappings;

using Data.Itfc.Enumerations;

/// <summary>
/// Integration mapping helpers for <see cref="PrintStatusEnum"/>.
/// </summary>
public static class PrintStatusMapper
{
    public const string WirePending = "pending-print";
    public const string WireIn      = "in-print";
    public const string WireDone    = "done-print";
    public const string WireSkip    = "skip-print";

    /// <summary>
    /// The default arm sends enum values outside the four named ones to pending-print.
    /// </summary>
    public static string ToWire(PrintStatusEnum status) => status switch
    {
        PrintStatusEnum.PendingPrint => WirePending,
        PrintStatusEnum.InPrint      => WireIn,
        PrintStatusEnum.DonePrint    => WireDone,
        PrintStatusEnum.SkipPrint    => WireSkip,
        _                            => WirePending,
    };

    /// <summary>
    /// Matching is exact and case-sensitive, so In-Print, null or an empty string all come back as
    /// Pending.
    /// </summary>
    public static PrintStatusEnum FromWire(string? wire) => wire switch
    {
        WirePending => PrintStatusEnum.PendingPrint,
        WireIn      => PrintStatusEnum.InPrint,
        WireDone    => PrintStatusEnum.DonePrint,
        WireSkip    => PrintStatusEnum.SkipPrint,
        _           => PrintStatusEnum.PendingPrint,
    };
}
