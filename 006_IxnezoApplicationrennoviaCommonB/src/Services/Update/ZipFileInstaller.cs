using System;
using System.Diagnostics;
using System.IO;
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
    /// Holds what an install needs: target folder, the program to restart, a separate updater
    /// program, and a callback that asks the app to exit.
    /// </summary>
    public class ZipFileInstaller : IFileInstaller
    {
        private readonly ILogger<ZipFileInstaller> _logger;
        private readonly Action                    _requestAppExit;
        private readonly string                    _installDir;
        private readonly string                    _restartExe;
        private readonly string                    _updaterExe;

        public ZipFileInstaller(
            string                    installRoot,
            string                    appHostExe,
            string                    updaterExe,
            Action                    shutdownHost,
            ILogger<ZipFileInstaller> logger = null)
        {
            _installDir     = installRoot    ?? throw new ArgumentNullException(nameof(installRoot));
            _restartExe     = appHostExe     ?? throw new ArgumentNullException(nameof(appHostExe));
            _updaterExe     = updaterExe     ?? throw new ArgumentNullException(nameof(updaterExe));
            // The exit callback is mandatory because files in the install folder cannot be
            // replaced while the app holds them.
            _requestAppExit = shutdownHost   ?? throw new ArgumentNullException(nameof(shutdownHost));
            _logger         = logger;
        }

        /// <summary>
        /// Starts the updater with the zip, the install folder, the program to restart and this
        /// process id to wait for, then asks the app to exit.
        /// </summary>
        public Task<IResult> InstallAsync(DownloadedPackageDto package, CancellationToken ct = default)
        {
            try
            {
                // Without the .exe (Linux build) the updater is its apphost or its dll run via dotnet.
                var updater = File.Exists(_updaterExe) ? _updaterExe : Path.ChangeExtension(_updaterExe, null);
                var psi = File.Exists(updater) ? new ProcessStartInfo(updater) : new ProcessStartInfo("dotnet", [updater + ".dll"]);
                foreach (var arg in new[] { package.ZipPath, _installDir, _restartExe, Environment.ProcessId.ToString() })
                    psi.ArgumentList.Add(arg);
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Starting the updater failed: {updater}", _updaterExe);
                return Task.FromResult(Result.Failure(new CodeException(ErrorCodes.Update.UpdaterLaunchFailed, ex.Message)));
            }

            _requestAppExit();
            return Task.FromResult(Result.Ok);
        }
    }
}
