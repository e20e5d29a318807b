using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Dtos;
using Ixnezo.Application.rennovia.Common.Data.Itfc;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;

namespace Ixnezo.Application.rennovia.Common.Business.Services.Update
{
    /// <summary>
    /// HTTP side of the update: fetches the manifest and streams a package to disk, turning every
    /// failure into a result.
    /// </summary>
    public class UpdateClient : IUpdateClient
    {
        private readonly HttpClient _http;
        private readonly ILogger<UpdateClient> _logger;
        private static readonly JsonSerializerOptions JsonOptions = UpdateJsonOptions.Create();

        public UpdateClient(HttpClient http, ILogger<UpdateClient> logger = null)
        {
            _http   = http   ?? throw new ArgumentNullException(nameof(http));
            _logger = logger;
        }

        public async Task<IValueResult<UpdateManifestDto>> FetchManifestAsync(
            string manifestUrl, CancellationToken ct = default)
        {
            try
            {
                // The manifest is read fully before parsing, unlike the package download below,
                // which streams.
                using var r = await _http.GetAsync(manifestUrl, ct).ConfigureAwait(false);
                r.EnsureSuccessStatusCode();
                await using var stream = await r.Content.ReadAsStreamAsync().ConfigureAwait(false);
                var dto = await JsonSerializer.DeserializeAsync<UpdateManifestDto>(
                          stream, JsonOptions, ct).ConfigureAwait(false);

                // Deserializing the JSON literal null yields null rather than an exception, so it
                // is handled here.
                if (dto == null) return ValueResult<UpdateManifestDto>.Failure(new CodeException(ErrorCodes.Update.MalformedManifest, "Empty manifest."));
                return ValueResult<UpdateManifestDto>.Success(dto);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "FetchManifestAsync failed");
                return ValueResult<UpdateManifestDto>.Failure(new CodeException(ErrorCodes.Update.CheckFailed, $"Fetch manifest failed: {ex.Message}"));
            }
        }

        public async Task<IResult> DownloadFileAsync(
            Uri url, string destinationPath, IProgress<long> progress, CancellationToken ct = default)
        {
            try
            {
                // ResponseHeadersRead returns as soon as headers arrive, so large packages are
                // copied in chunks instead of being buffered in memory.
                using var response = await _http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct)
                                                .ConfigureAwait(false);
                response.EnsureSuccessStatusCode();

                await using var src = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
                // FileMode.Create truncates any earlier partial file at the same path.
                await using (var dst = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None,
                                                bufferSize: 81920, useAsync: true))
                {
                    var buf = new byte[81920];
                    long done = 0;
                    int n;
                    while ((n = await src.ReadAsync(buf.AsMemory(0, buf.Length), ct).ConfigureAwait(false)) > 0)
                    {
                        await dst.WriteAsync(buf.AsMemory(0, n), ct).ConfigureAwait(false);
                        done += n;
                        // Reports at most once per 1 MiB boundary: with 81920-byte reads, done
                        // goes 1,048,576 to 1,130,496, remainder 81,920, not below n, so no
                        // report; crossing 1 MiB gives remainder below n and a report.
                        if (done % (1024 * 1024) < n) // sample bei 1MB-Schritten
                            progress?.Report(done);
                    }
                    // Final report so listeners always see the full byte count, even below 1 MiB.
                    progress?.Report(done); // letzter Wert
                }

                return Result.Ok;
            }
            catch (IOException ex) when (IsDiskFull(ex))
            {
                return Result.Failure(new CodeException(ErrorCodes.Update.DiskFull, "Disk full while downloading update."));
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "DownloadFileAsync failed: {url}", url);
                return Result.Failure(new CodeException(ErrorCodes.Update.DownloadFailed, $"Download failed: {ex.Message}"));
            }
        }

        /// <summary>
        /// Disk-full errors surface as IOException with these Win32 HRESULTs; only they get the
        /// dedicated message.
        /// </summary>
        private static bool IsDiskFull(IOException ex)
            => ex.HResult == unchecked((int)0x80070070)   // ERROR_DISK_FULL
            || ex.HResult == unchecked((int)0x80070027);  // ERROR_HANDLE_DISK_FULL
    }
}
