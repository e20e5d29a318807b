using System;
using System.Text;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Represents a structured error with message, code, and severity level.
/// </summary>
public class Error : IError
{
	/// <summary>
	/// Gets the human-readable error message.
	/// </summary>
	public string Message { get; }

	/// <summary>
	/// Gets the error code for programmatic error handling and localization.
	/// </summary>
	public int Code { get; }

	/// <summary>
	/// Gets the severity level of the error.
	/// </summary>
	public ErrorLevelEnum Level { get; }

	/// <summary>
	/// Gets the timestamp of when the error occurred.
	/// </summary>
	public DateTime Timestamp { get; }

	/// <summary>
	/// Initializes a new instance of the <see cref="Error"/> class.
	/// </summary>
	/// <param name="message">The human-readable error message.</param>
	/// <param name="code">The error code for programmatic handling.</param>
	/// <param name="level">The severity level of the error.</param>
	/// <param name="timestamp">The timestamp when the error occurred. If null, uses DateTime.Now.</param>
	public Error(string message, int code, ErrorLevelEnum level, DateTime? timestamp = null)
	{
		Message = message;
		Code = code;
		Level = level;
		Timestamp = timestamp ?? DateTime.Now;
	}

	/// <summary>
	/// Level is not set here and keeps its default value, and the code is -1 when the exception
	/// carries none.
	/// </summary>
	public Error(Exception exception)
	{
		if (exception == null)
			throw new ArgumentNullException(nameof(exception));

		Message = exception.Message;
		Code = exception.GetCode();
		Timestamp = DateTime.Now;
	}

	public override string ToString()
	{
        var sb = new StringBuilder();
		sb.Append("Error");
        // The code is left out only for NoError (0), so "Error:msg" and "Error[1000]:msg" are the
        // two forms.
        if (Code != ErrorCodes.General.NoError)
            sb.Append("[").Append(Code).Append("]");
		sb.Append(":").Append(Message);

		return sb.ToString();
    }

    /// <summary>
    /// Only the code and message carry over; Level and Timestamp are lost.
    /// </summary>
    public CodeException AsCodeException()
        => new CodeException(Code, Message);
}
