using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Media;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>
/// Posts one file to <c>media</c> as multipart/form-data: part <c>file</c> with the bytes and part
/// <c>metadata</c> with the JSON metadata. The file is streamed in chunks of the configured chunk
/// size and progress reports the bytes sent so far. A stream can be read only once, so uploads are
/// never retried.
/// </summary>
public class MediaUploader(
    HttpClient httpClient,
    JsonSerializerOptions jsonOptions,
    IShopApiOptions options,
    ILogger logger)
    : BaseRestClient(httpClient, jsonOptions, new NoRetryPolicy(), logger)
{
    public Task<IValueResult<MediaSyncDto>> UploadAsync(Stream content, string fileName, MediaUploadMetadataDto metadata,
        IProgress<long>? progress = null, CancellationToken ct = default)
        => SendValueAsync<MediaSyncDto>(HttpMethod.Post, "media", () =>
        {
            var file = new ChunkedStreamContent(content, Math.Max(1, options.ChunkSize), progress);
            file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            return new MultipartFormDataContent
            {
                { file, "file", fileName },
                { JsonContent.Create(metadata, options: JsonOptions), "metadata" },
            };
        }, false, ct);

    private sealed class NoRetryPolicy : IRetryPolicy
    {
        public TimeSpan? GetNextDelay(int attemptNumber, int statusCode, bool isIdempotent) => null;
    }

    /// <summary>Copies the stream chunk by chunk and reports the running byte count.</summary>
    private sealed class ChunkedStreamContent(Stream source, int chunkSize, IProgress<long>? progress) : HttpContent
    {
        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext? context)
        {
            var buffer = new byte[chunkSize];
            long sent = 0;
            int read;
            while ((read = await source.ReadAsync(buffer)) > 0)
            {
                await stream.WriteAsync(buffer.AsMemory(0, read));
                sent += read;
                progress?.Report(sent);
            }
        }

        protected override bool TryComputeLength(out long length)
        {
            length = source.CanSeek ? source.Length - source.Position : -1;
            return source.CanSeek;
        }

        /// <summary>The caller owns the stream, so disposing the content leaves it open.</summary>
        protected override void Dispose(bool disposing)
        {
        }
    }
}
