/*
 * Runs a background loop that asks a freshly scoped IKioskShipmentService to drain confirmed
 * shipments, then notifies UI subscribers. Start launches the loop on the thread pool, and
 * DisposeAsync cancels it and waits for it to finish. The loop waits ten seconds before its first
 * pass, then sleeps the configured interval after each pass. Passes therefore never overlap, and
 * the gap runs from the end of one pass to the start of the next.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Background drain sweep + settings-change watcher. Each tick creates a fresh DI scope,
/// runs <see cref="IKioskShipmentService.DrainConfirmedAsync"/>,
/// then raises <see cref="TickCompleted"/> on the UI thread.
///
/// <see cref="OrderPrintToolOption.Settings"/> is read on every pass, so changing
/// <c>PollIntervalSeconds</c> in Settings takes effect on the next tick — the timer just
/// re-reads it at the end of each iteration rather than rebuilding the host. An interval of
/// 0 puts it to sleep until the next probe flips it back on.
/// </summary>
public class KioskDrainTimer : IAsyncDisposable
{
    /// <summary>
    /// Recheck period while PollIntervalSeconds is zero or negative, so re-enabling the timer takes
    /// effect within about 30 seconds.
    /// </summary>
    private static readonly TimeSpan DisabledPollInterval = TimeSpan.FromSeconds(30);

    private readonly IServiceProvider _services;
    private readonly OrderPrintToolOption _option;
    private readonly ILogger<KioskDrainTimer>? _logger;
    /// <summary>
    /// Single cancellation source shared by every delay and drain call; it is cancelled and
    /// disposed only in DisposeAsync.
    /// </summary>
    private readonly CancellationTokenSource _cts = new();
    private Task? _loop;

    public KioskDrainTimer(IServiceProvider services, OrderPrintToolOption option, ILogger<KioskDrainTimer>? logger = null)
    {
        _services = services ?? throw new ArgumentNullException(nameof(services));
        _option = option ?? throw new ArgumentNullException(nameof(option));
        _logger = logger;
    }

    /// <summary>
    /// Raised on the UI thread after every completed drain pass — including passes that
    /// staged nothing.
    /// </summary>
    public event EventHandler? TickCompleted;

    public void Start()
    {
        _loop = Task.Run(() => RunAsync(_cts.Token));
        _logger?.LogInformation(
            "KioskDrainTimer started — interval {Seconds}s (0 = disabled; re-read every tick).",
            _option.Settings.Kiosk.PollIntervalSeconds);
    }

    private async Task RunAsync(CancellationToken ct)
    {
        try { await Task.Delay(TimeSpan.FromSeconds(10), ct); }
        catch (OperationCanceledException) { return; }

        // Tracks the enabled/disabled transition so the idle and resumed messages are logged once
        // per change, not on every poll.
        bool wasDisabled = false;
        while (!ct.IsCancellationRequested)
        {
            // Read the interval fresh each pass: changing it in Settings is picked up on
            // the next iteration without restarting the host.
            int seconds = _option.Settings.Kiosk.PollIntervalSeconds;
            // Negative values are treated like zero.
            if (seconds <= 0)
            {
                if (!wasDisabled)
                {
                    wasDisabled = true;
                    _logger?.LogInformation(
                        "KioskDrainTimer idle (PollIntervalSeconds=0); watching for a settings change.");
                }

                try { await Task.Delay(DisabledPollInterval, ct); }
                catch (OperationCanceledException) { break; }
                continue;
            }

            if (wasDisabled)
            {
                wasDisabled = false;
                _logger?.LogInformation("KioskDrainTimer resumed — interval {Seconds}s.", seconds);
            }

            // An exception from a pass is logged and the loop continues; such a pass raises no
            // TickCompleted.
            try
            {
                await DrainOnceAsync(ct);
            }
            catch (Exception ex)
            {
                _logger?.LogWarning(ex, "Kiosk drain sweep threw");
            }

            try { await Task.Delay(TimeSpan.FromSeconds(seconds), ct); }
            catch (OperationCanceledException) { break; }
        }
    }

    private async Task DrainOnceAsync(CancellationToken ct)
    {
        // A new scope per pass gives each drain its own scoped services, which are disposed when
        // the pass ends.
        using var scope = _services.CreateScope();
        var svc = scope.ServiceProvider.GetRequiredService<IKioskShipmentService>();
        var result = await svc.DrainConfirmedAsync(ct);
        // A failed result is only logged; TickCompleted is still raised below.
        if (!result.IsSuccess)
        {
            _logger?.LogWarning("Kiosk drain tick failed: {Errors}",
                string.Join("; ", (result.Errors ?? Array.Empty<Common.Data.Itfc.Dtos.General.IError>())
                    .Select(e => $"[{e.Code}] {e.Message}")));
        }
        else if (result.Value?.Value > 0)
        {
            _logger?.LogInformation("Kiosk drain staged {Count} shipment(s).", result.Value.Value);
        }

        // Raise on the UI thread so subscribers can touch UI state directly. Passes that
        // staged nothing raise too.
        var handler = TickCompleted;
        if (handler is not null)
        {
            // Awaiting the dispatch makes the loop wait for UI handlers to finish before its next
            // delay starts.
            await Dispatcher.UIThread.InvokeAsync(() => handler(this, EventArgs.Empty));
        }
    }

    public async ValueTask DisposeAsync()
    {
        _cts.Cancel();
        if (_loop is not null)
        {
            // Cancellation ends the loop through its own catches, and anything else the loop
            // throws is swallowed so disposal completes.
            try { await _loop; } catch { }
        }

        _cts.Dispose();
    }
}
