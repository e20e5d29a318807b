namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Interface representing a generic result with success/failure status and error handling.
/// </summary>
public interface IResult
{
    /// <summary>
    /// Gets a value indicating whether the result is successful.
    /// </summary>
    bool IsSuccess { get; }
    
    /// <summary>
    /// Gets the collection of errors if the result is not successful.
    /// </summary>
    IEnumerable<IError> Errors { get; }

    /// <summary>
    /// Gets the value of the result.
    /// </summary>
    /// <returns>The value of the result if it is successful; otherwise, the default value of the type.</returns>
    object GetValue();
    
    /// <summary>
    /// Adds an error to the result.
    /// </summary>
    /// <param name="error">The error to be added, represented as an <see cref="IError"/>.</param>
    void AddError(IError error);
}

/// <summary>
/// Interface representing a result containing a single value.
/// </summary>
/// <typeparam name="TValue">The type of the value.</typeparam>
public interface IValueResult<TValue> : IResult where TValue : IDto, new()
{
    /// <summary>
    /// Gets the value of the result. Can be null if the result is not successful.
    /// </summary>
    TValue? Value { get; }
}

/// <summary>
/// Interface representing a result containing a collection of values.
/// </summary>
/// <typeparam name="TValue">The type of the values.</typeparam>
public interface IValuesResult<TValue> : IResult where TValue : IDto, new()
{
    /// <summary>
    /// Gets the collection of values in the result.
    /// </summary>
    IEnumerable<TValue> Values { get; }
}
