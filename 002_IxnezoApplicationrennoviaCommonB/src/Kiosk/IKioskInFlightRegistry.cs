namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk;

/// <summary>
/// Process-wide set of order aggregate keys whose confirm is currently in flight.
/// TryClaim is the cheap exclusive reservation that bails when the key is already claimed.
/// </summary>
public interface IKioskInFlightRegistry
{
    /// <summary>Atomic claim. Returns false when the key is already in flight.</summary>
    bool TryClaim(string aggKey);

    /// <summary>Refreshes the timestamp on an already-claimed entry.</summary>
    void Touch(string aggKey);

    /// <summary>Releases the claim.</summary>
    void Release(string aggKey);

    /// <summary>True when the key is currently claimed and still within the
    /// given grace window.</summary>
    bool IsClaimed(string aggKey, int graceSeconds);

    /// <summary>Removes entries that are older than the given grace window.</summary>
    int PruneStale(int graceSeconds);

    /// <summary>Number of currently-claimed keys.</summary>
    int Count { get; }
}
