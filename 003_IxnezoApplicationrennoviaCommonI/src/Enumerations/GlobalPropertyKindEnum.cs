namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Enumerations;

/// <summary>Global product property kinds.</summary>
public enum GlobalPropertyKindEnum : byte
{
    /// <summary>
    /// Values are explicit bytes, so stored numbers stay stable.
    /// </summary>
    Attribute = 0,
    Term = 1,
}
