/*
 * Wraps a FileSystemWatcher on one folder, without subfolders, and turns bursts of file events for
 * the configured extensions into a single Changed on the UI thread. Watcher callbacks arrive on
 * background threads and are filtered by extension. Each one then posts a restart of a one-shot
 * DispatcherTimer, so Changed fires once the folder has been quiet for the debounce interval.
 * Errors tear the watcher down and raise Faulted, after which TryStart must be called again.
 * Dispose is final and makes TryStart refuse to run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Avalonia.Threading;
using Microsoft.Extensions.Logging;

using Ixnezo.Application.rennovia.Common.Business.Itfc.Helpers;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Watches the kiosk's input folder for newly-arriving image files and fires a debounced
/// <see cref="Changed"/> event the kiosk tab uses to refresh its grids.
///
/// <para>
/// All events marshal onto the Avalonia UI dispatcher so subscribers can touch ObservableCollections
/// directly. The "Changed" event fires at most once per debounce window, so a batch drag-drop of
/// 50 prints into the input folder produces one grid refresh, not 50.
/// </para>
///
/// <para>
/// Watching failures (network share drop, permission revoked, root folder deleted) don't crash
/// the UI — they fire <see cref="Faulted"/> with a human-readable message. The host process stays alive.
/// </para>
/// </summary>
public sealed class KioskFolderWatcher : IDisposable
{
    private readonly string _folder;
    private readonly HashSet<string> _extensions;
    private readonly ILogger? _logger;
    private readonly DispatcherTimer _debounce;

    private FileSystemWatcher? _watcher;
    private bool _disposed;

    /// <summary>Fires after the debounce window when a matching file is created/changed/renamed/deleted.</summary>
    public event EventHandler? Changed;

    /// <summary>Fires on the UI thread when the underlying <see cref="FileSystemWatcher"/> errors out.</summary>
    public event EventHandler<string>? Faulted;

    public bool IsWatching => _watcher is not null;

    public KioskFolderWatcher(
        string folder,
        IEnumerable<string> extensions,
        TimeSpan? debounce = null,
        ILogger? logger = null)
    {
        _folder = folder ?? throw new ArgumentNullException(nameof(folder));
        _extensions = FileExtensionSet.Build(extensions);
        _logger = logger;

        // The interval defaults to 600 ms. The tick handler stops the timer first, so each
        // debounce window raises Changed exactly once.
        _debounce = new DispatcherTimer { Interval = debounce ?? TimeSpan.FromMilliseconds(600) };
        _debounce.Tick += (_, _) =>
        {
            _debounce.Stop();
            Changed?.Invoke(this, EventArgs.Empty);
        };
    }

    /// <summary>
    /// Begin watching <see cref="_folder"/>. Returns false when the folder doesn't exist or the
    /// watcher can't attach (logged). Any previous watcher is stopped first.
    /// </summary>
    public bool TryStart()
    {
        if (_disposed) return false;

        // Restarting drops any pending debounce as well as the old watcher.
        Stop();

        if (string.IsNullOrWhiteSpace(_folder) || !Directory.Exists(_folder))
        {
            return false;
        }

        FileSystemWatcher? w = null;
        try
        {
            // FileName covers create, delete and rename; Size and LastWrite catch files still
            // being written, and each write restarts the debounce.
            w = new FileSystemWatcher(_folder)
            {
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite,
                IncludeSubdirectories = false,
            };

            w.Created += OnFileEvent;
            w.Changed += OnFileEvent;
            w.Deleted += OnFileEvent;
            w.Renamed += OnFileEvent;
            w.Error += OnError;
            w.EnableRaisingEvents = true;
            _watcher = w;
            return true;
        }
        catch (Exception ex)
        {
            _logger?.LogWarning(ex, "Could not watch kiosk input folder {Folder}", _folder);
            w?.Dispose();
            return false;
        }
    }

    public void Stop()
    {
        _debounce.Stop();
        if (_watcher is null) return;

        try
        {
            _watcher.EnableRaisingEvents = false;
            _watcher.Created -= OnFileEvent;
            _watcher.Changed -= OnFileEvent;
            _watcher.Deleted -= OnFileEvent;
            _watcher.Renamed -= OnFileEvent;
            _watcher.Error -= OnError;
            _watcher.Dispose();
        }
        catch (Exception ex)
        {
            _logger?.LogDebug(ex, "Kiosk watcher teardown");
        }
        finally
        {
            // Cleared even if teardown threw, so IsWatching turns false and a later TryStart
            // builds a new watcher.
            _watcher = null;
        }
    }

    private void OnFileEvent(object sender, FileSystemEventArgs e)
    {
        if (_disposed) return;
        // A rename counts when either the new or the old name has a watched extension, so renaming
        // an image away from a watched extension still refreshes.
        if (!Matches(e.FullPath) && !(e is RenamedEventArgs r && Matches(r.OldFullPath)))
        {
            return;
        }

        // The debounce timer is only touched on the UI thread. Restarting it on every event pushes
        // Changed out until the interval has passed after the last event.
        Dispatcher.UIThread.Post(() =>
        {
            // Rechecked because Dispose can run between the post and its execution.
            if (_disposed) return;
            _debounce.Stop();
            _debounce.Start();
        });
    }

    private void OnError(object sender, ErrorEventArgs e)
    {
        string message = e.GetException()?.Message ?? "watcher error";
        _logger?.LogWarning("Kiosk folder watcher faulted: {Message}", message);
        Dispatcher.UIThread.Post(() =>
        {
            // Stop runs on the UI thread before Faulted, so handlers see IsWatching false and may
            // call TryStart.
            if (_disposed) return;
            Stop();
            Faulted?.Invoke(this, message);
        });
    }

    private bool Matches(string path) => FileExtensionSet.Matches(_extensions, path);

    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        Stop();
    }
}
