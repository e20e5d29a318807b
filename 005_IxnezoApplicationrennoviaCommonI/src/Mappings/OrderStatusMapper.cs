/*
 * Converts OrderStatus values to their enum names and back, with Concept as the fallback when the
 * text is empty or cannot be parsed.
 */
namespace Ixnezo.Application.rennovia.Common.Integration.Mappings;

using Data.Itfc.Enumerations;
using System;

/// <summary>
/// Integration mapping helpers for <see cref="OrderStatus"/>.
/// </summary>
public static class OrderStatusMapper
{
    public static string ToWire(OrderStatus pmStatus) => pmStatus.ToString();

    /// <summary>
    /// Returns <see cref="OrderStatus.Concept"/> for unknown/empty wire status.
    /// </summary>
    public static OrderStatus FromWire(string? wireStatus)
    {
        if (string.IsNullOrEmpty(wireStatus)) return OrderStatus.Concept;
        // Parsing ignores case, so processing maps to Processing.
        return Enum.TryParse<OrderStatus>(wireStatus, ignoreCase: true, out var parsed)
               && Enum.IsDefined(typeof(OrderStatus), parsed)
            ? parsed
            : OrderStatus.Concept;
    }
}
