/*
 * Builds the JSON serializer options for Shop traffic and defines the lenient converters they
 * register. The converters read dates and longs from strings or numbers and turn blank or
 * unparseable values into null or default instead of throwing. Dates are written as round-trip "o"
 * strings in UTC, and nullable longs are written as JSON numbers.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Ixnezo.Application.rennovia.Common.Integration.Serialization;

public static class JsonOptionsFactory
{
    /// <summary>
    /// Default <see cref="JsonSerializerOptions"/> used by the Shop sync HTTP client.
    /// Case-insensitive property matching, nulls omitted, enum names as strings,
    /// and lenient date and number parsing.
    /// </summary>
    public static JsonSerializerOptions Create()
    {
        // A new instance is built on every call, so callers may change the result without
        // affecting anyone else.
        return new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            WriteIndented = false,
            Converters =
            {
                new JsonStringEnumConverter(),
                new LenientNullableDateTimeConverter(),
                new LenientDateTimeConverter(),
                new LenientNullableLongConverter(),
            },
        };
    }
}

/// <summary>
/// Parses nullable datetimes from any string token, including empty strings and values outside
/// the narrow ISO 8601 shapes .NET accepts out of the box. Naive strings are treated as UTC.
/// </summary>
public sealed class LenientNullableDateTimeConverter : JsonConverter<DateTime?>
{
    public override DateTime? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.Null:
                return null;
            case JsonTokenType.String:
                var raw = reader.GetString();
                // Empty or whitespace-only strings become null instead of failing the parse.
                if (string.IsNullOrWhiteSpace(raw))
                    return null;
                // AssumeUniversal treats a string with no offset as UTC, and AdjustToUniversal
                // converts a string with an offset to UTC, so a successful parse yields a UTC
                // value.
                if (!DateTime.TryParse(
                    raw,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal,
                    out var parsed))
                    return null;
                return parsed;
            case JsonTokenType.Number:
                // A whole JSON number is read as Unix seconds. Fractional numbers fail TryGetInt64
                // and become null.
                if (reader.TryGetInt64(out var unix)
                    && unix >= DateTimeOffset.MinValue.ToUnixTimeSeconds()
                    && unix <= DateTimeOffset.MaxValue.ToUnixTimeSeconds())
                    return DateTimeOffset.FromUnixTimeSeconds(unix).UtcDateTime;
                return null;
            default:
                // Booleans, objects and arrays are not read as dates and become null.
                return null;
        }
    }

    public override void Write(Utf8JsonWriter writer, DateTime? value, JsonSerializerOptions options)
    {
        if (value.HasValue)
            writer.WriteStringValue(value.Value.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
        else
            writer.WriteNullValue();
    }
}

/// <summary>
/// Parses non-nullable <see cref="DateTime"/> members. JSON <c>null</c> or unparseable tokens yield
/// <c>DateTime.MinValue</c> rather than throwing.
/// </summary>
public sealed class LenientDateTimeConverter : JsonConverter<DateTime>
{
    /// <summary>
    /// Follows the same parsing rules as the nullable converter, but default, which is
    /// DateTime.MinValue, takes the place of null.
    /// </summary>
    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.Null:
                return default;
            case JsonTokenType.String:
                var raw = reader.GetString();
                if (string.IsNullOrWhiteSpace(raw))
                    return default;
                if (!DateTime.TryParse(
                    raw,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal,
                    out var parsed))
                    return default;
                return parsed;
            case JsonTokenType.Number:
                if (reader.TryGetInt64(out var unix)
                    && unix >= DateTimeOffset.MinValue.ToUnixTimeSeconds()
                    && unix <= DateTimeOffset.MaxValue.ToUnixTimeSeconds())
                    return DateTimeOffset.FromUnixTimeSeconds(unix).UtcDateTime;
                return default;
            default:
                return default;
        }
    }

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
    {
        // A default value is still written through ToUniversalTime, so it is not written as null.
        writer.WriteStringValue(value.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
    }
}

/// <summary>
/// Parses nullable longs from JSON numbers or numeric strings. Empty strings / unparseable tokens
/// yield <c>null</c> instead of throwing.
/// </summary>
public sealed class LenientNullableLongConverter : JsonConverter<long?>
{
    public override long? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.Null:
                return null;
            case JsonTokenType.Number:
                // A fractional number such as 1.5 fails TryGetInt64 and becomes null.
                return reader.TryGetInt64(out var fromNumber) ? fromNumber : null;
            case JsonTokenType.String:
                var raw = reader.GetString();
                // NumberStyles.Integer accepts surrounding whitespace and a leading sign: " -42 "
                // gives -42, while "1.5", "" and null give null.
                return long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var fromString)
                    ? fromString
                    : null;
            default:
                return null;
        }
    }

    public override void Write(Utf8JsonWriter writer, long? value, JsonSerializerOptions options)
    {
        // Non-null values are written as JSON numbers, even when they were read from strings.
        if (value.HasValue)
            writer.WriteNumberValue(value.Value);
        else
            writer.WriteNullValue();
    }
}
