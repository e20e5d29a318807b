using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;

namespace Ixnezo.Application.rennovia.Common.Integration.Serialization;

/// <summary>
/// Shared <c>ApiEnvelope&lt;T&gt;</c> reader. Provides:
/// (a) JSON deserialisation tolerant of empty <c>value</c> for preflight + error responses;
/// (b) HTTP-status fallback for non-envelope responses (e.g. 401 from the auth middleware
/// before the controller executes — it returns a raw text body, not a JSON envelope);
/// (c) wire-code remapping (plugin 1000 → PMNF 1000 DataNotFound, 1001 → PMNF 1001 DataExists,
/// 2009 → PMNF 5009 VersionConflict, etc.) so Shop callers see one stable code vocabulary.
/// </summary>
public static class ApiEnvelopeReader
{
    private const int PluginErrUnknown = 1;
    private const int PluginErrDataNotFound = 1000;
    private const int PluginErrDataExists = 1001;
    private const int PluginErrValidation = 2001;
    private const int PluginErrVersionConflict = 2009;
    private const int PluginErrUnknownRef = 2010;
    private const int PluginErrPlanToken = 2011;

    /// <summary>
    /// Reads and deserialises an envelope, returning <c>null</c> when the body is not JSON
    /// (e.g. plain-text 401 from the auth middleware).
    /// </summary>
    /// <typeparam name="TValue">Expected value payload type.</typeparam>
    public static async Task<ApiEnvelopeDto<TValue>?> ReadAsync<TValue>(
        HttpResponseMessage response,
        JsonSerializerOptions jsonOptions,
        CancellationToken ct = default)
    {
        await using Stream stream = await response.Content.ReadAsStreamAsync(ct);
        try
        {
            return await JsonSerializer.DeserializeAsync<ApiEnvelopeDto<TValue>>(stream, jsonOptions, ct);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Maps a plugin-emitted wire code to the PMNF numeric code surfaced to the Shop caller.
    /// Plugin 2001 → PMNF 5001, plugin 2009 → PMNF 5009, plugin 2010 → PMNF 5010, etc.
    /// Unknown wire codes fall through to the HTTP-status mapping.
    /// </summary>
    public static int MapWireCodeToDomain(int wireCode, HttpStatusCode httpStatus)
    {
        switch (wireCode)
        {
            case PluginErrDataNotFound: return 1000;
            case PluginErrDataExists: return 1001;
            case PluginErrValidation: return 5001;
            case PluginErrVersionConflict: return 5009;
            case PluginErrUnknownRef: return 5010;
            case PluginErrPlanToken: return 5011;
            case PluginErrUnknown: return 1;
        }

        // No / unrecognised wire code — derive from HTTP status.
        return httpStatus switch
        {
            HttpStatusCode.Unauthorized => 5401,
            HttpStatusCode.Forbidden => 5403,
            HttpStatusCode.TooManyRequests => 5429,
            HttpStatusCode.NotFound => 1000,
            HttpStatusCode.Conflict => 5009,
            HttpStatusCode.ServiceUnavailable => 5503,
            _ => 1,
        };
    }

    /// <summary>
    /// Parses the plugin wire <c>level</c> string (<c>Info</c> / <c>Warning</c> / <c>Error</c>)
    /// to the domain <see cref="ErrorLevelEnum"/>. Unrecognised values default to <c>Error</c>.
    /// </summary>
    public static ErrorLevelEnum ParseLevel(string? wireLevel)
    {
        return string.IsNullOrEmpty(wireLevel) || !Enum.TryParse<ErrorLevelEnum>(wireLevel, ignoreCase: true, out var parsed)
               || !Enum.IsDefined(typeof(ErrorLevelEnum), parsed)
            ? ErrorLevelEnum.Error
            : parsed;
    }

    /// <summary>
    /// Converts an envelope's wire error messages into domain <see cref="IError"/> entries,
    /// applying wire-code remapping and level parsing.
    /// </summary>
    public static IEnumerable<IError> ToDomainErrors(
        IEnumerable<ApiErrorDto> wireErrors,
        HttpStatusCode httpStatus)
    {
        return wireErrors.Select(e => new Error(
            message: e.Message,
            code: MapWireCodeToDomain(e.Code, httpStatus),
            level: ParseLevel(e.Level),
            occurredAt: e.Timestamp
        ));
    }
}
