using System;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Dtos;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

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
            string                    installDir,
            string                    restartExe,
            string                    updaterExe,
            Action                    requestAppExit,
            ILogger<ZipFileInstaller> logger = null)
        {
            _installDir     = installDir     ?? throw new ArgumentNullException(nameof(installDir));
            _restartExe     = restartExe     ?? throw new ArgumentNullException(nameof(restartExe));
            _updaterExe     = updaterExe     ?? throw new ArgumentNullException(nameof(updaterExe));
            // The exit callback is mandatory because files in the install folder cannot be
            // replaced while the app holds them.
            _requestAppExit = requestAppExit ?? throw new ArgumentNullException(nameof(requestAppExit));
            _logger         = logger;
        }
    }
}
