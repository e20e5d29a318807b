using System;
using System.Collections.Generic;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;

/// <summary>
/// Represents an error that occurred during an API call.
/// </summary>
public class ApiException(
                string message,
                int statusCode,
                string response,
                IReadOnlyDictionary<string, IEnumerable<string>> headers,
                Exception innerException)
        : Exception(message + "\n\nStatus: " + statusCode + "\nResponse: \n" +
                                              (response == null ? "(null)" : response[..(response.Length >= 512 ? 512 : response.Length)]),
                                              innerException)
{
        /// <summary>
        ///Gets the status code of the generated exception.
        /// </summary>
        public int StatusCode { get; } = statusCode;

        /// <summary>
        ///Gets the response of the generated exception.
        /// </summary>
        public string Response { get; } = response;

        /// <summary>
        ///Gets the Headers of the generated exception.
        /// </summary>
        public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; private set; } = headers;

        /// <summary>
        ///Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
                // Puts the full response text first; only the message built in the base
                // constructor is cut to 512 characters.
                return "HTTP Response: \n\n" + Response + "\n\n" + base.ToString();
        }
}
