/*
 * Tracks which keys are currently being worked on, mapping each claimed key, case-insensitively,
 * to the UTC time of its claim or latest Touch. TryClaim takes a key only when it is absent, Touch
 * moves the timestamp forward, and Release drops the key. PruneStale and IsClaimed treat entries
 * older than the grace period as expired.
 */
using System.Collections.Concurrent;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk;

namespace Ixnezo.Application.rennovia.Common.Business.Services.Kiosk;

/// <summary>
/// In-process registry backing <see cref="IKioskInFlightRegistry"/>. State lives
/// only in memory — a restart wipes the registry. See the interface comment for
/// the full design contract.
/// </summary>
public class KioskInFlightRegistry : IKioskInFlightRegistry
{
    private readonly ConcurrentDictionary<string, DateTime> _claims
        = new(StringComparer.OrdinalIgnoreCase);

    /// <inheritdoc />
    public int Count => _claims.Count;

    /// <inheritdoc />
    public bool TryClaim(string aggKey)
    {
        if (string.IsNullOrWhiteSpace(aggKey)) return false;
        // TryAdd is atomic, so of two concurrent claims for the same key only one returns true.
        return _claims.TryAdd(aggKey, DateTime.UtcNow);
    }

    /// <inheritdoc />
    public int PruneStale(int graceSeconds)
    {
        // A non-positive grace period prunes nothing.
        if (graceSeconds <= 0) return 0;
        var cutoff  = DateTime.UtcNow.AddSeconds(-graceSeconds);
        int removed = 0;
        // Enumerate a snapshot — ConcurrentDictionary's enumerator is weakly
        // consistent so concurrent removals don't throw, but iterating the
        // copy makes the prune deterministic.
        foreach (var kv in _claims.ToArray())
        {
            // Removing by key and value succeeds only while the timestamp is still the one in the
            // snapshot, so a claim touched after the snapshot is kept. Example: with a grace of 60
            // s, a claim last touched 90 s ago is removed.
            if (kv.Value <= cutoff && _claims.TryRemove(kv))
            {
                removed++;
            }
        }
        return removed;
    }

    /// <inheritdoc />
    public void Touch(string aggKey)
    {
        if (string.IsNullOrWhiteSpace(aggKey)) return;
        // CAS the timestamp forward. If the entry vanished between read and
        // update (released concurrently), loop and observe the absence.
        while (_claims.TryGetValue(aggKey, out var prev))
        {
            if (_claims.TryUpdate(aggKey, DateTime.UtcNow, prev)) return;
        }
    }

    /// <inheritdoc />
    public void Release(string aggKey)
    {
        if (string.IsNullOrWhiteSpace(aggKey)) return;
        _claims.TryRemove(aggKey, out _);
    }

    /// <inheritdoc />
    public bool IsClaimed(string aggKey, int graceSeconds)
    {
        if (string.IsNullOrWhiteSpace(aggKey)) return false;
        if (!_claims.TryGetValue(aggKey, out var startedUtc)) return false;
        if (graceSeconds <= 0) return true;
        // Expired claims read as free here but stay in the map until PruneStale or Release removes
        // them, so TryClaim still fails for them; a non-positive grace counts any existing claim
        // as active.
        return (DateTime.UtcNow - startedUtc) <= TimeSpan.FromSeconds(graceSeconds);
    }
}
