namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;

using System;
using System.Collections.Generic;
using System.Text;

public static class ExceptionExc
{
    /// <summary>
    /// Gives -1 when no code is stored; a stored value that does not parse as an integer throws
    /// FormatException.
    /// </summary>
    public static int GetCode(this Exception e)
        => !e.Data.Contains("Code") ? -1 : Int32.Parse(e.Data["Code"]?.ToString() ?? "-1");
    /// <summary>
    /// Data.Add throws if a code is already stored, so a code can be set only once per exception.
    /// </summary>
    public static void SetCode(this Exception e, int code)
        => e.Data.Add("Code", code);

    /// <summary>
    /// Lists the messages from the outer exception to the innermost, numbered from 0, for example
    /// [#0], [#1], [#2]; only the outer exception's stack trace is added.
    /// </summary>
    public static string Dump(this Exception e)
    {
        int ex = 0;
        StringBuilder sb = new StringBuilder();

        sb.Append("[#").Append(ex).Append("]:").AppendLine(e.Message);
        for (Exception? exc = e.InnerException; exc != null; exc = exc.InnerException)
            sb.Append("[#").Append(++ex).Append("]:").AppendLine(exc.Message);

        if (e.StackTrace != null)
        {
            sb.AppendLine("[#0] Stack list:");
            sb.AppendLine(e.StackTrace);
        }

        return sb.ToString();
    }

        /// <summary>
        /// Converts a given exception to an <see cref="AggregateException" /> which contains 
        /// all other exceptions already flattened.
        /// </summary>
        /// <param name="exception">The exception to be converted to <see cref="AggregateException"/>.</param>
        /// <returns>
        /// An <see cref="AggregateException"/> object.
        /// </returns>
        /// <remarks>
        /// Instances of <see cref="AggregateException"/> are transparently returned, the others are wrapped.
        /// </remarks>
        /// <exception cref="ArgumentNullException">When the provided <paramref name="exception"/> is NULL.</exception>
        public static AggregateException ToAggregateException(this Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            // An existing AggregateException is flattened with the framework's Flatten rather than
            // by the recursive walk below.
            if (exception is AggregateException ex)
            {
                return ex.Flatten();
            }

            var exceptions = new List<Exception>();
            FlattenExceptions(exception, exceptions);

            return new AggregateException(exceptions);
        }

        private static void FlattenExceptions(Exception exception, 
            List<Exception> exceptions)
        {
            if (exception == null)
            {
                return;
            }

            // An AggregateException is not added itself; only its leaves are added, in depth-first
            // order.
            if (exception is AggregateException ex)
            {
                foreach (var innerException in ex.InnerExceptions)
                {
                    FlattenExceptions(innerException, exceptions);
                }
            }
            else
            {
                // The exception is added before its inner chain, so a chain A->B->C gives the list
                // [A, B, C] with A still holding B.
                exceptions.Add(exception);

                if (exception.InnerException != null)
                {
                    FlattenExceptions(exception.InnerException, exceptions);
                }
            }
        }
}
