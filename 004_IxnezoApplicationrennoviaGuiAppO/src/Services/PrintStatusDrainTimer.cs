using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services
{
    /// <summary>
    /// Background loop that drains pending print status updates on a fixed interval and then
    /// refreshes the shell's sync badge on the UI thread.
    /// </summary>
    public class PrintStatusDrainTimer : IAsyncDisposable
    {
        private readonly IServiceProvider _services;
        private readonly OrderPrintToolOption _option;
        private readonly ILogger<PrintStatusDrainTimer>? _logger;
        private readonly CancellationTokenSource _cts = new();
        private Task? _loop;

        public PrintStatusDrainTimer(
            IServiceProvider services,
            OrderPrintToolOption option,
            ILogger<PrintStatusDrainTimer>? logger = null)
        {
            _services = services ?? throw new ArgumentNullException(nameof(services));
            _option = option ?? throw new ArgumentNullException(nameof(option));
            _logger = logger;
        }

        public void Start()
        {
            var minutes = _option.Settings.Print.StatusSyncIntervalMinutes;
            // Zero or negative disables the loop, so _loop stays null and DisposeAsync only
            // cancels and disposes the token source.
            if (minutes <= 0)
            {
                _logger?.LogInformation("PrintStatusDrainTimer disabled (StatusSyncIntervalMinutes={Minutes}).", minutes);
                return;
            }

            var interval = TimeSpan.FromMinutes(minutes);
            _loop = Task.Run(() => RunAsync(interval, _cts.Token));
            _logger?.LogInformation("PrintStatusDrainTimer started — interval {Interval}.", interval);
        }

        private async Task RunAsync(TimeSpan interval, CancellationToken ct)
        {
            try
            {
                // The first sweep waits 15 seconds after Start; cancelling during that wait ends
                // the loop before any sweep runs.
                await Task.Delay(TimeSpan.FromSeconds(15), ct);
            }
            catch (OperationCanceledException)
            {
                return;
            }

            // The first sweep runs right after the delay, and each later one waits a full interval
            // after the previous sweep finished.
            using var periodic = new PeriodicTimer(interval);
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    await DrainOnceAsync(ct);
                }
                catch (Exception ex)
                {
                    // Any sweep failure is logged and swallowed so one bad sweep does not stop
                    // later ones.
                    _logger?.LogWarning(ex, "Drain sweep threw");
                }

                try
                {
                    if (!await periodic.WaitForNextTickAsync(ct)) break;
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
        }

        private async Task DrainOnceAsync(CancellationToken ct)
        {
            using var scope = _services.CreateScope();
            var sync = scope.ServiceProvider.GetRequiredService<IPrintStatusSyncService>();
            // At most 50 updates are drained per sweep, in a fresh DI scope so scoped services are
            // released each time.
            await sync.DrainAsync(50, ct);

            var shell = App.GetService<MainWindowViewModel>();
            if (shell is not null)
            {
                // The badge refresh is marshalled to the UI thread because the sweep runs on a
                // pool thread.
                await Dispatcher.UIThread.InvokeAsync(shell.RefreshSyncBadge);
            }
        }

        public async ValueTask DisposeAsync()
        {
            _cts.Cancel();
            if (_loop is not null)
            {
                // Awaiting the loop after cancelling lets an in-flight sweep finish before the
                // token source is disposed.
                try { await _loop; } catch { /* ignore */ }
            }
            _cts.Dispose();
        }
    }
}
