using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Represents a result and the value returned from an operation.
/// </summary>
/// <typeparam name="TValue">The type of the value returned by the operation.</typeparam>
public class ValueResult<TValue> : Result, IValueResult<TValue>
	where TValue : IDto, new()
{
	/// <summary>
	/// Gets the value returned by the operation.
	/// </summary>
	public TValue Value { get; protected set; }

	/// <summary>
	/// Initializes a new instance of the <see cref="ValueResult{TOut}"/> class with the specified value.
	/// </summary>
	/// <param name="value">The value returned by the operation.</param>
	public ValueResult(TValue value)
	{
		// The base Result() constructor has already set success; this call sets it again.
		this.Value = value;

		this.SetSuccess(true);
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="ValueResult{TOut}"/> class with the specified value, error status and errors.
	/// </summary>
	/// <param name="value">The value returned by the operation.</param>
	/// <param name="isSuccess">Indicates whether the operation was successful.</param>
	/// <param name="errors">The errors that occurred during the operation.</param>
	public ValueResult(TValue value, bool isSuccess, IEnumerable<IError>? errors)
		: base(isSuccess, errors)
	{
		// The caller sets success and errors independently; a value can go with a failure.
		Value = value;
	}

	public ValueResult(IEnumerable<IError> errors)
		: base(errors)
	{
		// A failed result still holds a new TValue, so Value is never null after this constructor.
		Value = new TValue();
    }

    public static ValueResult<TValue> Success(TValue value) => new ValueResult<TValue>(value);
    public static new ValueResult<TValue> Failure(IEnumerable<IError> errors) => new ValueResult<TValue>(errors);
    public static new ValueResult<TValue> Failure(Exceptions.CodeException exception) => new ValueResult<TValue>([new Error(exception.Message, exception.Code, ErrorLevelEnum.Error)]);
    public static new ValueResult<TValue> Failure(Exception exception) => new ValueResult<TValue>([new Error(exception.Message, ErrorCodes.General.UnknownError, ErrorLevelEnum.Error)]);
}
