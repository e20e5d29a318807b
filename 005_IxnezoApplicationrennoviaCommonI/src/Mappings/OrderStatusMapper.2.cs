using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Integration.Mappings;

/// <summary>
/// Single source of truth for the wire ↔ PMNF status mapping. The wire uses the
/// canonical PMNF names verbatim — no translation needed, just <c>Enum.TryParse</c>,
/// with fallback to <see cref="OrderStatus.NotYetCreated"/> for any
/// unrecognised token.
/// </summary>
public static class OrderStatusMapper
{
    /// <summary>Serialises a PMNF status to the canonical wire string.</summary>
    /// <param name="pmStatus">Domain value.</param>
    /// <returns>Round-trip safe ENUM token.</returns>
    public static string ToWire(OrderStatus pmStatus)
    {
        return pmStatus.ToString();
    }

    /// <summary>
    /// Parses the wire / DB ENUM token (case-insensitive) into the domain value, falling
    /// back to <see cref="OrderStatus.NotYetCreated"/> when the input is unrecognised
    /// or empty.
    /// </summary>
    /// <param name="wireStatus">Token from the wire / DB ENUM cell.</param>
    /// <returns>Resolved domain value, never throws.</returns>
    public static OrderStatus FromWire(string? wireStatus)
    {
        return string.IsNullOrEmpty(wireStatus) ||
            !Enum.TryParse<OrderStatus>(wireStatus, ignoreCase: true, out OrderStatus parsed) ||
            !Enum.IsDefined(typeof(OrderStatus), parsed)
            ? OrderStatus.NotYetCreated
            : parsed;
    }
}
