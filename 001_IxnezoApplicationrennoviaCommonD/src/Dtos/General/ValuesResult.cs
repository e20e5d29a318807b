using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

public class ValuesResult<TValue> : Result, IValuesResult<TValue>
    where TValue : IDto, new()
{
    /// <summary>
    /// Gets the values returned by the operation.
    /// </summary>
    public IEnumerable<TValue> Values { get; protected set; }

    /// <summary>
    /// Values is stored as given, so a lazy sequence is enumerated again each time it is read.
    /// </summary>
    public ValuesResult(IEnumerable<TValue> values)
    {
        Values = values;

        this.SetSuccess(true);
    }

    public ValuesResult(IEnumerable<TValue> values, bool isSuccess, IEnumerable<IError>? errors)
        : base(isSuccess, errors)
    {
        Values = values;
    }

    public ValuesResult(IEnumerable<IError> errors)
        : base(errors)
    {
        // A failure has an empty sequence, never null.
        Values = Enumerable.Empty<TValue>();
    }

    public static ValuesResult<TValue> Success(IEnumerable<TValue> values) => new(values);
    public static new ValuesResult<TValue> Failure(IEnumerable<IError> errors) => new(errors);
    public static new ValuesResult<TValue> Failure(Exceptions.CodeException exception) => new(new List<IError> { new Error(exception.Message, exception.Code, ErrorLevelEnum.Error) });
    public static new ValuesResult<TValue> Failure(Exception exception) => new(new List<IError> { new Error(exception.Message, ErrorCodes.General.UnknownError, ErrorLevelEnum.Error) });
}
