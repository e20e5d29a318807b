/*
 * Gives the JSON shape of the update manifest, bound by System.Text.Json property names: a schema
 * number, the latest release and a history list. The latest release holds download entries keyed
 * by platform string, each with a URL, SHA-256, size and optional signature. History entries carry
 * only a version and a release time.
 */
using System.Text.Json.Serialization;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Dtos
{
    public class UpdateManifestDto : IDto
    {
        /// <summary>
        /// When the JSON leaves out "schema", the initializer keeps it at 1.
        /// </summary>
        [JsonPropertyName("schema")]
        public int Schema { get; set; } = 1;

        [JsonPropertyName("latest")]
        public UpdateLatestDto Latest { get; set; } = new UpdateLatestDto();

        [JsonPropertyName("history")]
        public List<UpdateHistoryEntryDto> History { get; set; } = new List<UpdateHistoryEntryDto>();
    }

    public class UpdateLatestDto : IDto
    {
        [JsonPropertyName("version")]
        public string Version { get; set; } = string.Empty;

        /// <summary>
        /// Nullable, so a missing or null "released" value comes through as null rather than
        /// DateTime.MinValue.
        /// </summary>
        [JsonPropertyName("released")]
        public DateTime? Released { get; set; }

        [JsonPropertyName("minSupportedFromVersion")]
        public string? MinSupportedFromVersion { get; set; }

        [JsonPropertyName("notes")]
        public string? Notes { get; set; }

        /// <summary>
        /// Keys are whatever platform names the manifest uses. Read a platform that may be absent
        /// with TryGetValue, because the indexer throws KeyNotFoundException for a missing key.
        /// </summary>
        [JsonPropertyName("platforms")]
        public Dictionary<string, UpdatePlatformDto> Platforms { get; set; } = new Dictionary<string, UpdatePlatformDto>();
    }

    public class UpdateHistoryEntryDto : IDto
    {
        [JsonPropertyName("version")]
        public string Version { get; set; } = string.Empty;

        [JsonPropertyName("released")]
        public DateTime? Released { get; set; }
    }

    public class UpdatePlatformDto : IDto
    {
        [JsonPropertyName("url")]
        public string Url { get; set; } = string.Empty;

        [JsonPropertyName("sha256")]
        public string Sha256 { get; set; } = string.Empty;

        [JsonPropertyName("size")]
        public long Size { get; set; }

        [JsonPropertyName("signature")]
        public string? Signature { get; set; }
    }
}
