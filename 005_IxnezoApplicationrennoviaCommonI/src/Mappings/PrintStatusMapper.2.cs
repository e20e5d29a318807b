using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Integration.Mappings;

/// <summary>
/// Маппер PrintStatusEnum ⇄ string wire-формат.
/// Неизвестные значения сводятся к статусу Pending.
/// </summary>
public static class PrintStatusMapper
{
    /// <summary>
    /// These strings are the exchanged format, so changing one breaks round-tripping with stored or
    /// remote data.
    /// </summary>
    public const string WirePending = "pending-print";
    public const string WireIn      = "in-print";
    public const string WireDone    = "done-print";
    public const string WireSkip    = "skip-print";

    /// <summary>
    /// Enum values outside the four named ones, such as cast integers, are sent as the pending
    /// code.
    /// </summary>
    public static string ToWire(PrintStatusEnum status) => status switch
    {
        PrintStatusEnum.Pending => WirePending,
        PrintStatusEnum.In      => WireIn,
        PrintStatusEnum.Done    => WireDone,
        PrintStatusEnum.Skip    => WireSkip,
        _                       => WirePending,
    };

    /// <summary>
    /// Matching is exact and case-sensitive; null, empty, differently cased or padded codes all
    /// fall through to Pending without an error.
    /// </summary>
    public static PrintStatusEnum FromWire(string wire) => wire switch
    {
        WirePending => PrintStatusEnum.Pending,
        WireIn      => PrintStatusEnum.In,
        WireDone    => PrintStatusEnum.Done,
        WireSkip    => PrintStatusEnum.Skip,
        _           => PrintStatusEnum.Pending,
    };
}
