using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;

/// <summary>
/// Represents a base implementation of a result with success status and error collection.
/// </summary>
public class Result : IResult
{
	/// <summary>
	/// Gets a value indicating whether the operation was successful.
	/// </summary>
	public bool IsSuccess { get; protected set; }

	/// <summary>
	/// Gets the collection of errors that occurred during the operation.
	/// </summary>
	public IEnumerable<IError> Errors => _errors;

	/// <summary>
	/// Gets a successful result instance.
	/// </summary>
	public static IResult Ok => new Result();

	/// <summary>
	/// Gets a failure result instance with a default error.
	/// </summary>
	public static IResult Fail => new Result(false, new List<IError> { new Error("Operation failed", ErrorCodes.General.UnknownError, ErrorLevelEnum.Error) });

	/// <summary>
	/// Creates a failure result instance with the specified errors.
	/// </summary>
	/// <param name="errors">The errors to include in the result.</param>
	/// <returns>A failure result instance.</returns>
	public static IResult Failure(IEnumerable<IError> errors) => new Result(errors);
	/// <summary>
	/// Keeps the exception's code. The overload below sets UnknownError for any other exception,
	/// and overload resolution chooses this one for a CodeException.
	/// </summary>
	public static IResult Failure(CodeException exception) => new Result([new Error(exception.Message, exception.Code, ErrorLevelEnum.Error)]);
	public static IResult Failure(Exception exception) => new Result([new Error(exception.Message, ErrorCodes.General.UnknownError, ErrorLevelEnum.Error)]);

    /// <summary>
    /// Initializes a new instance of the <see cref="Result"/> class with default values (success).
    /// </summary>
    public Result()
		: this(true, null)
	{
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="Result"/> class with the specified errors .
	/// </summary>
	/// <param name="errors">The errors that occurred during the operation.</param>
	public Result(IEnumerable<IError> errors)
		: this(false, errors)
	{
	}

	/// <summary>
	/// Initialised before the constructor body runs, so the constructors can append to it.
	/// </summary>
	private readonly IList<IError> _errors = [];

	/// <summary>
	/// Initializes a new instance of the <see cref="Result"/> class with the specified values.
	/// </summary>
	/// <param name="isSuccess">Indicates whether the operation was successful.</param>
	/// <param name="errors">The errors that occurred during the operation.</param>
	public Result(bool isSuccess, IEnumerable<IError> errors)
	{
		// A null collection of errors becomes an empty one, so Errors is never null.
		errors ??= new List<IError>();

		IsSuccess = isSuccess;
		foreach (var e in errors)
			_errors.Add(e);
	}

    /// <summary>
    /// Sets the success status of the result.
    /// </summary>
    /// <param name="isSuccess">The new success status.</param>
    public void SetSuccess(bool isSuccess)
		=> IsSuccess = isSuccess;

	/// <summary>
	/// Adds an error to the result.
	/// </summary>
	/// <param name="error">The error to add.</param>
	public void AddError(IError error)
    {
        ArgumentNullException.ThrowIfNull(error);
        _errors.Add(error);
    }

    /// <summary>
    /// Clears all errors from the result.
    /// </summary>
    public void ClearErrors()
		=> _errors.Clear();

	public object? GetValue()
		=> null;

	public void ThrowIfError()
	{
		if (IsSuccess)
			return;

		// Throws whenever IsSuccess is false, even with no errors, which gives an
		// AggregateException with nothing inside it.
		throw new AggregateException(this.Errors.Select(e => e.AsCodeException()));
	}

    public AggregateException? ToAggregateException()
    {
		if (IsSuccess)
			return null;

		var exceptions = new List<CodeException>();
        foreach (var e in this.Errors)
            exceptions.Add(e.AsCodeException());

        return new AggregateException(exceptions);
    }
}
