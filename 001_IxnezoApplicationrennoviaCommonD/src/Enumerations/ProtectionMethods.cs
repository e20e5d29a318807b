/*
 * Combinable protection methods: Password | User gives 5, and None is 0.
 */
namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations
{
    [Flags]
    public enum ProtectionMethods : byte
    {
        None = 0,
        Password = 1,
        Role = 2,
        User = 4,
    }
}
