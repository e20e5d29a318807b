using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Ixnezo.Application.rennovia.Common.Integration.Serialization;

/// <summary>
/// Builds the canonical <see cref="JsonSerializerOptions"/> for the PMPlugin HTTP contract:
/// case-insensitive property names, enum-by-name, ignore-nulls (since the plugin emits
/// explicit nulls for absent fields, but our outbound payloads should stay minimal),
/// and lenient date parsing to handle MySQL's <c>0000-00-00 00:00:00</c> sentinel.
/// </summary>
public static class JsonOptionsFactory
{
    /// <summary>Creates a fresh options instance for the PMPlugin transport.</summary>
    public static JsonSerializerOptions Create()
    {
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
                new LenientNullableLongConverter()
            }
        };
    }
}

/// <summary>
/// Maps the MySQL zero-date sentinel <c>0000-00-00 00:00:00</c> (which the plugin emits for null
/// <c>DateTime</c> columns) to <see langword="null"/>; passes ISO-8601 strings, epoch seconds,
/// and already-null tokens through cleanly.
/// </summary>
public sealed class LenientNullableDateTimeConverter : JsonConverter<DateTime?>
{
    /// <inheritdoc />
    public override DateTime? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.Null:
                return null;
            case JsonTokenType.String:
                string? raw = reader.GetString();
                if (string.IsNullOrWhiteSpace(raw))
                {
                    return null;
                }

                if (!DateTime.TryParse(
                        raw,
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal,
                        out DateTime parsed))
                {
                    // A zero-date or otherwise unparsable value becomes null, not DateTime.MinValue.
                    return null;
                }

                return parsed;
            case JsonTokenType.Number:
                if (reader.TryGetInt64(out long epoch)
                    && epoch >= DateTimeOffset.MinValue.ToUnixTimeSeconds()
                    && epoch <= DateTimeOffset.MaxValue.ToUnixTimeSeconds())
                {
                    return DateTimeOffset.FromUnixTimeSeconds(epoch).UtcDateTime;
                }

                return null;
            default:
                return null;
        }
    }

    /// <inheritdoc />
    public override void Write(Utf8JsonWriter writer, DateTime? value, JsonSerializerOptions options)
    {
        if (value.HasValue)
        {
            writer.WriteStringValue(value.Value.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
        }
        else
        {
            writer.WriteNullValue();
        }
    }
}

/// <summary>
/// Parses non-nullable <see cref="DateTime"/> tokens leniently:
/// MySQL zero-date sentinel and empty/whitespace strings map to <see cref="DateTime.MinValue"/>,
/// epoch-seconds numbers to UTC. Keeps DTO contracts honest (non-nullable) while tolerating
/// imperfect transport payloads.
/// </summary>
public sealed class LenientDateTimeConverter : JsonConverter<DateTime>
{
    /// <inheritdoc />
    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.Null:
                // Read MUST return, not throw — for non-nullable value types STJ calls this on
                // JSON null, and a throw aborts the whole response. MinValue marks the missing value.
                return default;
            case JsonTokenType.String:
                string? raw = reader.GetString();
                if (string.IsNullOrWhiteSpace(raw))
                {
                    return default;
                }

                if (!DateTime.TryParse(
                        raw,
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal,
                        out DateTime parsed))
                {
                    return default;
                }

                return parsed;
            case JsonTokenType.Number:
                if (reader.TryGetInt64(out long epoch)
                    && epoch >= DateTimeOffset.MinValue.ToUnixTimeSeconds()
                    && epoch <= DateTimeOffset.MaxValue.ToUnixTimeSeconds())
                {
                    return DateTimeOffset.FromUnixTimeSeconds(epoch).UtcDateTime;
                }

                return default;
            default:
                return default;
        }
    }

    /// <inheritdoc />
    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
    }
}

/// <summary>
/// Parses nullable <see cref="long"/> from either JSON numbers or JSON strings (the plugin's
/// BIGINT-on-MySQL columns surface as strings; SMALLINT / INT surface as numbers).
/// </summary>
public sealed class LenientNullableLongConverter : JsonConverter<long?>
{
    /// <inheritdoc />
    public override long? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.Null:
                return null;
            case JsonTokenType.Number:
                if (reader.TryGetInt64(out long asNumber))
                {
                    return asNumber;
                }

                return null;
            case JsonTokenType.String:
                string? raw = reader.GetString();
                if (long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out long asString))
                {
                    return asString;
                }

                return null;
            default:
                return null;
        }
    }

    /// <inheritdoc />
    public override void Write(Utf8JsonWriter writer, long? value, JsonSerializerOptions options)
    {
        if (value.HasValue)
        {
            writer.WriteNumberValue(value.Value);
        }
        else
        {
            writer.WriteNullValue();
        }
    }
}
