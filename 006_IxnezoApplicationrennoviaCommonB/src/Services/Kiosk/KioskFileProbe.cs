/*
 * Polls a file until it looks completely written: non-empty, unchanged in length and last-write
 * time between two polls, and openable with no sharing. It returns false when the file disappears
 * or the deadline passes.
 */
namespace Ixnezo.Application.rennovia.Common.Business.Services.Kiosk;

/// <summary>
/// File-readiness helpers for kiosk intake. An uploaded file may still be in the
/// middle of being written; an immediate read can see a zero-byte or
/// partially-written file. <see cref="IsReadyAsync"/> is the gate polled until
/// the file is byte-stable and shareable, or a deadline hits.
/// </summary>
public static class KioskFileProbe
{
    /// <summary>
    /// Returns true once <paramref name="path"/> is non-empty, its length/mtime have
    /// been stable across one poll interval, and a brief exclusive-access open
    /// succeeds (no concurrent writer). Returns false if the deadline passes first
    /// or the file is missing. <paramref name="timeout"/> and
    /// <paramref name="pollInterval"/> are injected so the probe is deterministic
    /// under test. Throws <see cref="OperationCanceledException"/> on cancellation.
    /// </summary>
    public static async Task<bool> IsReadyAsync(
        string            path,
        TimeSpan          timeout,
        TimeSpan          pollInterval,
        CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(path)) return false;

        var deadline  = DateTime.UtcNow + timeout;
        // -1 can never equal a real length, so the first poll only records values and readiness
        // always takes at least one pollInterval.
        var lastLength = -1L;
        var lastWrite  = default(DateTime);

        while (true)
        {
            ct.ThrowIfCancellationRequested();

            // Existence is checked on every poll, so a file removed mid-wait ends the probe at
            // once.
            if (!File.Exists(path)) return false;   // vanished — give up

            FileInfo? info;
            try
            {
                info = new FileInfo(path);
                _ = info.Length;
            }
            catch (IOException)
            {
                // When FileInfo cannot be created or read, this poll cannot succeed and the last recorded
                // length and time are kept.
                info = null;
            }
            catch (UnauthorizedAccessException)
            {
                info = null;
            }

            // Example: 1000 bytes are seen on one poll, and 1000 bytes with the same write time
            // are seen on the next; that passes once no other handle blocks the exclusive open.
            if (info is not null && info.Length > 0 &&
                info.Length == lastLength && info.LastWriteTimeUtc == lastWrite &&
                CanOpenExclusively(path))
            {
                return true;
            }

            if (info is not null)
            {
                lastLength = info.Length;
                lastWrite  = info.LastWriteTimeUtc;
            }

            // The deadline is checked after the readiness test, so even a zero timeout gets one
            // check; because the first check cannot pass, a zero timeout returns false.
            if (DateTime.UtcNow >= deadline) return false;

            try
            {
                await Task.Delay(pollInterval, ct);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
        }
    }

    private static bool CanOpenExclusively(string path)
    {
        try
        {
            // FileShare.None fails while any other handle is open on the file, which detects a
            // writer still holding it; the stream is disposed immediately.
            using var _ = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None);
            return true;
        }
        catch (IOException)
        {
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }
}
