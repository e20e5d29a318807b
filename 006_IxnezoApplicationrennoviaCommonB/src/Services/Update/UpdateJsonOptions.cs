using System.Text.Json;
using System.Text.Json.Serialization;
using Ixnezo.Application.rennovia.Common.Integration.Serialization;

namespace Ixnezo.Application.rennovia.Common.Business.Services.Update
{
    internal static class UpdateJsonOptions
    {
        /// <summary>
        /// Lenient converters let manifest dates and numbers in loose formats parse instead of
        /// failing the whole manifest.
        /// </summary>
        public static JsonSerializerOptions Create() => new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            DefaultIgnoreCondition      = JsonIgnoreCondition.WhenWritingNull,
            WriteIndented               = false,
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
