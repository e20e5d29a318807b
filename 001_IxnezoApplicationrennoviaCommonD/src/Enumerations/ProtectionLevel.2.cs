namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

public enum ProtectionLevel : byte
{
    /// <summary>
    /// Public is the zero default, so a new category is public until changed.
    /// </summary>
    Public = 0,
    Protected = 1,
    Private = 2
}
