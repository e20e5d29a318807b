namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Enumerations;

/// <summary>API key scope names.</summary>
public enum ApiKeyScopeEnum : byte
{
    /// <summary>
    /// Underlying byte values are explicit, so existing members keep their numbers.
    /// </summary>
    Read = 0,
    Write = 1,
    OrdersRead = 2,
    OrdersWrite = 3,
    MediaWrite = 4,
    Admin = 5,
}
