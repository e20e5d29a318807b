namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Represents a DTO with an underlying value.
/// </summary>
/// <typeparam name="TUnderlyingValue">The underlying value type.</typeparam>
public class ValueDto<TUnderlyingValue>(TUnderlyingValue value) : IDto
{
    /// <summary>
    /// Needed for the new() constraint on the result types; Value is default, which is null for
    /// reference types.
    /// </summary>
    public ValueDto()
        : this(default!)
    {
    }

    /// <summary>
    /// Gets the underlying value.
    /// </summary>
    public TUnderlyingValue Value { get; set; } = value;
}
