/*
 * One shop error: code, message, optional level and time.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;

/// <summary>One entry of an envelope's <c>errors</c> list.</summary>
public class ApiErrorDto : IDto
{
    /// <summary>
    /// A numeric code such as 6205, which IKioskClient documents for a key the shop already holds.
    /// </summary>
    public int Code { get; set; }
    public string Message { get; set; } = string.Empty;
    public string? Level { get; set; }
    public DateTime? Timestamp { get; set; }
}
