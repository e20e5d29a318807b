using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services
{
    /// <summary>
    /// Background update checker: optionally probes on startup (delayed) and then
    /// periodically, lifting the shell's <see cref="MainWindowViewModel.IsUpdateAvailable"/>
    /// flag. Stops on exit.
    /// </summary>
    public class UpdateCheckTimer : IAsyncDisposable
    {
        private readonly IServiceProvider _services;
        private readonly OrderPrintToolOption _option;
        private readonly ILogger<UpdateCheckTimer>? _logger;
        private readonly CancellationTokenSource _cts = new();
        private Task? _loop;

        public UpdateCheckTimer(
            IServiceProvider services,
            OrderPrintToolOption option,
            ILogger<UpdateCheckTimer>? logger = null)
        {
            _services = services ?? throw new ArgumentNullException(nameof(services));
            _option = option ?? throw new ArgumentNullException(nameof(option));
            _logger = logger;
        }

        public void Start()
        {
            var settings = _option.Settings.Update;
            if (!settings.Enabled)
            {
                _logger?.LogInformation("UpdateCheckTimer disabled (Update.Enabled=false).");
                return;
            }

            // Negative intervals are clamped to 0, meaning no periodic check; with CheckOnStartup
            // also off nothing starts.
            var hours = Math.Max(0, settings.CheckIntervalHours);
            if (hours <= 0 && !settings.CheckOnStartup)
            {
                _logger?.LogInformation("UpdateCheckTimer disabled (CheckIntervalHours=0 and CheckOnStartup=false).");
                return;
            }

            // With hours 0 and CheckOnStartup on, RunAsync does a single delayed check and then
            // returns.
            _loop = Task.Run(() => RunAsync(hours, settings.CheckOnStartup, _cts.Token));
            _logger?.LogInformation(
                "UpdateCheckTimer started — interval {Hours}h, CheckOnStartup={OnStartup}.",
                hours, settings.CheckOnStartup);
        }

        private async Task RunAsync(int intervalHours, bool checkOnStartup, CancellationToken ct)
        {
            if (checkOnStartup)
            {
                try
                {
                    // The startup check waits 20 seconds; cancelling during that wait skips every
                    // check.
                    await Task.Delay(TimeSpan.FromSeconds(20), ct);
                }
                catch (OperationCanceledException)
                {
                    return;
                }

                await CheckOnceAsync(ct);
            }

            // No periodic timer is created when the interval is 0, so the loop task completes
            // after the startup check.
            if (intervalHours <= 0) return;

            var interval = TimeSpan.FromHours(intervalHours);
            using var periodic = new PeriodicTimer(interval);
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    // The first periodic check happens one full interval after the startup check,
                    // or after Start when there is none; for example, 24 gives 24h spacing.
                    if (!await periodic.WaitForNextTickAsync(ct)) break;
                }
                catch (OperationCanceledException)
                {
                    break;
                }

                await CheckOnceAsync(ct);
            }
        }

        private async Task CheckOnceAsync(CancellationToken ct)
        {
            try
            {
                using var scope = _services.CreateScope();
                var update = scope.ServiceProvider.GetRequiredService<IUpdateService>();
                var result = await update.CheckForUpdateAsync(ct);
                // A failed or empty result leaves IsUpdateAvailable as it was instead of clearing
                // it.
                if (!result.IsSuccess || result.Value is null)
                {
                    _logger?.LogDebug("Update check returned no info.");
                    return;
                }

                var newer = result.Value.IsNewer;

                var shell = App.GetService<MainWindowViewModel>();
                if (shell is not null)
                {
                    // The flag is set from the latest result each time, so a later check reporting
                    // no newer release clears it.
                    await Dispatcher.UIThread.InvokeAsync(() => shell.IsUpdateAvailable = newer);
                }

                if (newer)
                {
                    _logger?.LogInformation(
                        "Update available: {Latest} (installed {Current}).",
                        result.Value.LatestVersion, result.Value.CurrentVersion);
                }
            }
            catch (OperationCanceledException)
            {
                // shutting down — ignore
            }
            catch (Exception ex)
            {
                _logger?.LogWarning(ex, "Update check threw");
            }
        }

        public async ValueTask DisposeAsync()
        {
            _cts.Cancel();
            if (_loop is not null)
            {
                try { await _loop; } catch { /* ignore */ }
            }
            _cts.Dispose();
        }
    }
}
