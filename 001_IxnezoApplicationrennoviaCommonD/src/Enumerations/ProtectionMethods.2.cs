namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

/// <summary>
/// Bit flags: for example Password | Role gives 3, and None (0) means no method applies.
/// </summary>
[Flags]
public enum ProtectionMethods : byte
{
    None = 0,
    Password = 1 << 0,
    Role = 1 << 1,
    User = 1 << 2
}
