using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Interfaces defining a base error contract to be implemented.
/// </summary>
public interface IError
{
    /// <summary>
    /// Gets the error message.
    /// </summary>
    string Message { get; }

    /// <summary>
    /// Gets the error code.
    /// </summary>
    int Code { get; }

    /// <summary>
    /// Gets the error level.
    /// </summary>
    ErrorLevelEnum Level { get; }
    
    /// <summary>
    /// Gets the timestamp of the error.
    /// </summary>
    DateTime Timestamp { get; }

    /// <summary>
    /// Converts the error to a CodeException.
    /// </summary>
    /// <returns>The CodeException representation of the error.</returns>
    CodeException AsCodeException();
}

/// <summary>
/// Members run from least to most severe and take the implicit values 0 to 4 in declaration order.
/// Inserting or reordering members shifts the number of every later level and breaks any numeric
/// comparison or stored value.
/// </summary>
public enum ErrorLevelEnum
{
    /// <summary>
    /// Just a note, no action required.
    /// </summary>
    Note,
    
    /// <summary>
    /// Warning, action may be required.
    /// </summary>
    Warning,
    
    /// <summary>
    /// Error, action is required.
    /// </summary>
    Error,
    
    /// <summary>
    /// Critical error, immediate action is required.
    /// </summary>
    Critical,
    
    /// <summary>
    /// Fatal error, system cannot continue.
    /// </summary>
    Fatal
}
