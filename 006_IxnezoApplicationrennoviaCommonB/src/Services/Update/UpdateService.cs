using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Dtos;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;

namespace Ixnezo.Application.rennovia.Common.Business.Services.Update
{
    /// <summary>
    /// Drives the update sequence check, download, verify, install, keeping CurrentStatus and
    /// raising Progress at each step.
    /// </summary>
    public class UpdateService : IUpdateService
    {
        private readonly IUpdateClient            _client;
        private readonly IFileVerifier            _verifier;
        private readonly IFileInstaller           _installer;
        private readonly IUpdateOptions           _options;
        private readonly ILogger<UpdateService>   _logger;

        public UpdateStatus CurrentStatus { get; private set; }
        public event EventHandler<UpdateProgressEventArgs> Progress;

        public UpdateService(
            IUpdateClient           client,
            IFileVerifier           verifier,
            IFileInstaller          installer,
            IUpdateOptions          options,
            ILogger<UpdateService>  logger = null)
        {
            _client    = client    ?? throw new ArgumentNullException(nameof(client));
            _verifier  = verifier  ?? throw new ArgumentNullException(nameof(verifier));
            _installer = installer ?? throw new ArgumentNullException(nameof(installer));
            _options   = options   ?? throw new ArgumentNullException(nameof(options));
            _logger    = logger;
        }

        public async Task<IValueResult<UpdateInfoDto>> CheckForUpdateAsync(CancellationToken ct = default)
        {
            var full = await _client.FetchManifestAsync(_options.ManifestUrl, ct).ConfigureAwait(false);
            if (!full.IsSuccess) return ValueResult<UpdateInfoDto>.Failure(full.Errors);

            var rid = GetCurrentRid();
            // Platforms are keyed by rid; only an exact key matches.
            if (!full.Value.Latest.Platforms.TryGetValue(rid, out var platform) || platform == null)
                return ValueResult<UpdateInfoDto>.Failure(new CodeException(ErrorCodes.Update.PlatformNotInManifest, $"No release artifact for rid '{rid}'."));

            var current = GetCurrentVersion();
            // Pre-release suffixes are cut before parsing, so 2.1.0-dev.3 compares equal to 2.1.0.
            if (full.Value.Latest.Version == null
                || !System.Version.TryParse(NormalizeVersion(full.Value.Latest.Version), out var newV))
                return ValueResult<UpdateInfoDto>.Failure(new CodeException(ErrorCodes.Update.MalformedManifest, $"Bad version in manifest: {full.Value.Latest.Version}"));

            // A version that is not newer still succeeds, with IsNewer false.
            return ValueResult<UpdateInfoDto>.Success(new UpdateInfoDto
            {
                IsNewer         = newV > current,
                CurrentVersion  = current.ToString(),
                LatestVersion   = full.Value.Latest.Version,
                Url             = platform.Url,
                Sha256          = platform.Sha256,
                Size            = platform.Size,
                Platform        = rid,
                Signature       = platform.Signature,
                ReleaseNotesUrl = full.Value.Latest.Notes,
            });
        }

        public async Task<IValueResult<DownloadedPackageDto>> DownloadAsync(
            UpdateInfoDto info, CancellationToken ct = default)
        {
            var stagingDir = _options.StagingDir;
            Directory.CreateDirectory(stagingDir);
            var zipPath = Path.Combine(stagingDir, Path.GetFileName(new Uri(info.Url).LocalPath));
            // The file name comes from the manifest; resolving both paths and checking containment
            // stops names with .. or absolute paths writing outside the staging folder.
            if (!IsInsideDirectory(Path.GetFullPath(zipPath), Path.GetFullPath(stagingDir)))
            {
                SetStatus(UpdateStatus.Failed, "Download failed", 0);
                return ValueResult<DownloadedPackageDto>.Failure(new CodeException(
                    ErrorCodes.Update.MalformedManifest, $"Invalid package file name in manifest: {info.Url}"));
            }

            SetStatus(UpdateStatus.Downloading, "Downloading update", 0);

            // Percent is based on the manifest size; if that differs from the download size, the
            // figure can pass or fall short of 100.
            long total = info.Size;
            // System.Progress posts callbacks to the captured synchronization context, so handlers
            // may run after DownloadFileAsync returns.
            var progress = new System.Progress<long>(done =>
            {
                // Zero or negative totals give 0 percent instead of dividing by zero.
                int percent = total > 0 ? (int)(done * 100 / total) : 0;
                RaiseProgress(UpdateStatus.Downloading, "Downloading update", done, total, percent);
            });

            var dlResult = await _client.DownloadFileAsync(
                new Uri(info.Url), zipPath, progress, ct).ConfigureAwait(false);
            if (!dlResult.IsSuccess)
            {
                SetStatus(UpdateStatus.Failed, "Download failed", 0);
                return ValueResult<DownloadedPackageDto>.Failure(dlResult.Errors);
            }

            SetStatus(UpdateStatus.Verifying, "Verifying hash and signature", 50);
            var verify = await _verifier.VerifyAsync(
                zipPath,
                info.Sha256,
                info.Signature ?? string.Empty,
                _options.PublicKeyPem,
                ct).ConfigureAwait(false);
            if (!verify.IsSuccess)
            {
                SetStatus(UpdateStatus.Failed, "Verification failed", 0);
                // A package that fails verification is removed so it cannot be installed later; a
                // failed delete is ignored so the verification message is still returned.
                try { File.Delete(zipPath); } catch { }
                return ValueResult<DownloadedPackageDto>.Failure(verify.Errors);
            }

            SetStatus(UpdateStatus.ReadyToInstall, "Ready to install", 100);
            return ValueResult<DownloadedPackageDto>.Success(new DownloadedPackageDto
            {
                Version  = info.LatestVersion,
                StageDir = stagingDir,
                ZipPath  = zipPath,
                Sha256   = info.Sha256,
            });
        }

        public async Task<IResult> ApplyAsync(DownloadedPackageDto package, CancellationToken ct = default)
        {
            if (package == null) throw new ArgumentNullException(nameof(package));

            SetStatus(UpdateStatus.Installing, "Installing update", 0);
            var installResult = await _installer.InstallAsync(package, ct).ConfigureAwait(false);
            if (!installResult.IsSuccess)
            {
                SetStatus(UpdateStatus.Failed, "Install failed", 0);
                return installResult;
            }

            // On success the status is left as Installing; the installer is expected to end the
            // process.
            return installResult;
        }
        public void Dispose() { GC.SuppressFinalize(this); }

        // ---------- helpers ----------

        private void SetStatus(UpdateStatus status, string step, int percent)
        {
            // Status updates always report zero bytes; only download progress carries byte counts.
            CurrentStatus = status;
            RaiseProgress(status, step, 0, 0, percent);
        }

        private void RaiseProgress(UpdateStatus status, string step, long done, long total, int percent)
        {
            Progress?.Invoke(this, new UpdateProgressEventArgs(status, step, done, total, percent));
        }

        private static Version GetCurrentVersion()
        {
            var asm = Assembly.GetEntryAssembly()?.GetName().Version
                      ?? Assembly.GetExecutingAssembly().GetName().Version;
            return asm ?? new Version(0, 0, 0, 0);
        }

        private static string GetCurrentRid()
        {
            // Unlisted architectures map to x64 and unlisted systems to win, so an unmatched
            // machine looks for those packages.
            var archi = RuntimeInformation.OSArchitecture switch
            {
                Architecture.X64   => "x64",
                Architecture.Arm64 => "arm64",
                Architecture.X86   => "x86",
                _ => "x64",
            };
            return OperatingSystem.IsWindows() ? "win-"   + archi
                 : OperatingSystem.IsLinux()   ? "linux-" + archi
                 : OperatingSystem.IsMacOS()   ? "osx-"   + archi
                 :                              "win-"   + archi;
        }

        private static bool IsInsideDirectory(string fullPath, string fullRoot)
        {
            // Appending the separator stops a sibling such as staging2 passing as inside staging.
            var root = Path.EndsInDirectorySeparator(fullRoot) ? fullRoot : fullRoot + Path.DirectorySeparatorChar;
            // Case is ignored on Windows and macOS since their file systems usually are; Linux
            // compares exactly.
            var comparison = OperatingSystem.IsWindows() || OperatingSystem.IsMacOS()
                ? StringComparison.OrdinalIgnoreCase
                : StringComparison.Ordinal;
            // A path equal to the root itself is rejected, as it names the folder, not a file.
            return fullPath.StartsWith(root, comparison) && fullPath.Length > root.Length;
        }

        private static string NormalizeVersion(string v)
        {
            // Strip "-stable.1" oder "-dev.3" via Vergleich ohne Suffix.
            int dash = v.IndexOf('-');
            return dash < 0 ? v : v.Substring(0, dash);
        }
    }
}
