using System.Net;
using System.Net.Http;
using System.Text.Json;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;

namespace Ixnezo.Application.rennovia.Common.Integration.Serialization;

/// <summary>
/// Reads the <see cref="ApiEnvelopeDto{TValue}"/> off a Shop HTTP response and
/// maps it onto the domain <see cref="IValueResult{TValue}"/> error shape.
/// </summary>
public static class ApiEnvelopeReader
{
    // Shop plugin error codes.
    private const int PluginErrUnknown = 1;
    /// <summary>
    /// The Shop plugin's wire codes, matched in MapWireCodeToDomain.
    /// </summary>
    private const int PluginErrDataNotFound = 1000;
    private const int PluginErrDataExists = 1001;
    private const int PluginErrValidation = 2001;
    private const int PluginErrVersionConflict = 2009;
    private const int PluginErrUnknownRef = 2010;
    private const int PluginErrPlanToken = 2011;

    // Domain error codes.
    private const int DomainErrUnknown = 1;
    /// <summary>
    /// The domain codes produced; the last four are reached only through the HTTP-status fallback.
    /// </summary>
    private const int DomainErrDataNotFound = 1000;
    private const int DomainErrDataExists = 1001;
    private const int DomainErrValidation = 5001;
    private const int DomainErrConcurrency = 5009;
    private const int DomainErrForeignEntityMissing = 5010;
    private const int DomainErrPlanInvalidToken = 5011;
    private const int DomainErrInvalidApiKey = 5401;
    private const int DomainErrInsufficientPermissions = 5403;
    private const int DomainErrRateLimitExceeded = 5429;
    private const int DomainErrNetwork = 5503;

    /// <summary>
    /// Parses the response body. Returns <c>null</c> when the body isn't valid JSON.
    /// </summary>
    public static async Task<ApiEnvelopeDto<TValue>?> ReadAsync<TValue>(HttpResponseMessage response, JsonSerializerOptions jsonOptions, CancellationToken ct = default)
    {
        // The stream is disposed when the method returns, whether or not parsing succeeds.
        await using var stream = await response.Content.ReadAsStreamAsync(ct);
        try
        {
            return await JsonSerializer.DeserializeAsync<ApiEnvelopeDto<TValue>>(stream, jsonOptions, ct);
        }
        catch (JsonException)
        {
            // Only JsonException is caught; cancellation and I/O errors still propagate.
            return null;
        }
    }

    /// <summary>
    /// Maps a Shop plugin numeric error code onto a domain error code. The two numbering schemes
    /// do not share a fixed offset, so each known code is mapped explicitly; anything else falls
    /// back to the HTTP status.
    /// </summary>
    public static int MapWireCodeToDomain(int wireCode, HttpStatusCode httpStatus)
    {
        // Known wire codes win over the status. For example, wire 2009 with status 500 gives 5009.
        // An unknown wire code 42 with status 429 gives 5429, and 42 with status 500 gives 1.
        return wireCode switch
        {
            PluginErrDataNotFound => DomainErrDataNotFound,
            PluginErrDataExists => DomainErrDataExists,
            PluginErrValidation => DomainErrValidation,
            PluginErrVersionConflict => DomainErrConcurrency,
            PluginErrUnknownRef => DomainErrForeignEntityMissing,
            PluginErrPlanToken => DomainErrPlanInvalidToken,
            PluginErrUnknown => DomainErrUnknown,
            // Unrecognised wire code: HTTP status fallbacks. Auth/scope/rate-limit/network are transport-level.
            _ => httpStatus switch
            {
                HttpStatusCode.Unauthorized => DomainErrInvalidApiKey,
                HttpStatusCode.Forbidden => DomainErrInsufficientPermissions,
                HttpStatusCode.TooManyRequests => DomainErrRateLimitExceeded,
                HttpStatusCode.NotFound => DomainErrDataNotFound,
                HttpStatusCode.Conflict => DomainErrConcurrency,
                HttpStatusCode.ServiceUnavailable => DomainErrNetwork,
                _ => DomainErrUnknown,
            },
        };
    }

    public static ErrorLevelEnum ParseLevel(string? wireLevel)
    {
        // A missing level counts as Error, the most common case on failure replies.
        if (string.IsNullOrEmpty(wireLevel))
            return ErrorLevelEnum.Error;
        // Names match case-insensitively; any text that names no level, a number included, becomes Error.
        return Enum.TryParse<ErrorLevelEnum>(wireLevel, ignoreCase: true, out var parsed)
               && Enum.IsDefined(typeof(ErrorLevelEnum), parsed)
            ? parsed
            : ErrorLevelEnum.Error;
    }

    public static IEnumerable<IError> ToDomainErrors(IEnumerable<ApiErrorDto>? wireErrors, HttpStatusCode httpStatus)
    {
        // Overload for callers with no envelope; object fills the type parameter because only the
        // envelope's error fields are read.
        return ToDomainErrors<object>(wireErrors, httpStatus, null);
    }

    public static IEnumerable<IError> ToDomainErrors<TValue>(IEnumerable<ApiErrorDto>? wireErrors, HttpStatusCode httpStatus, ApiEnvelopeDto<TValue>? envelope)
    {
        // Each wire error keeps its message and timestamp; its code goes through the mapping with
        // the response's HTTP status.
        var mapped = (wireErrors ?? Enumerable.Empty<ApiErrorDto>())
            .Select(e => (IError)new Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General.Error(
                e.Message,
                MapWireCodeToDomain(e.Code, httpStatus),
                ParseLevel(e.Level),
                e.Timestamp))
            .ToList();

        // When there are wire entries, they are the only errors returned, and the envelope's own
        // message is ignored.
        if (mapped.Count > 0)
            return mapped;

        // No errors[] entries — use the envelope's own error message, else describe the HTTP status.
        var message = !string.IsNullOrWhiteSpace(envelope?.WpErrorMessage)
            ? envelope.WpErrorMessage
            : DescribeStatus(httpStatus);
        // The envelope's text code, when present, is appended in parentheses, for example "message
        // (some_code)".
        if (!string.IsNullOrWhiteSpace(envelope?.WpErrorCode))
            message = message + " (" + envelope.WpErrorCode + ")";

        // Always exactly one error here. Code 0 matches no wire constant, so the mapping is
        // decided by the HTTP status alone.
        return new[] {
            (IError)new Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General.Error(
                message,
                MapWireCodeToDomain(0, httpStatus),
                ErrorLevelEnum.Error,
                null)
        };
    }

    /// <summary>
    /// Statuses without a case are shown as number and name, for example "Shop returned 500
    /// InternalServerError with no error detail."
    /// </summary>
    private static string DescribeStatus(HttpStatusCode status) => status switch
    {
        HttpStatusCode.Unauthorized => "Shop rejected the API key (401 Unauthorized).",
        HttpStatusCode.Forbidden => "Shop refused the request (403 Forbidden) — most often the API key is missing a required scope.",
        HttpStatusCode.TooManyRequests => "Shop rate limit exceeded (429).",
        HttpStatusCode.NotFound => "Shop endpoint or record not found (404).",
        HttpStatusCode.Conflict => "Shop reported a conflict (409).",
        HttpStatusCode.ServiceUnavailable => "Shop sync API is unavailable (503) — it may be switched off.",
        _ => $"Shop returned {(int)status} {status} with no error detail."
    };
}
