using System;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;

/// <summary>
/// Attribute for providing error messages to error code fields.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ErrorMessageAttribute : Attribute
{
    /// <summary>
    /// Gets the error message associated with the error code.
    /// </summary>
    public string ErrorMessage { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ErrorMessageAttribute"/> class.
    /// </summary>
    /// <param name="errorMessage">The error message to associate with the error code.</param>
    public ErrorMessageAttribute(string errorMessage)
    {
        // The text can hold composite-format placeholders that callers fill with string.Format.
        ErrorMessage = errorMessage;
    }
}
