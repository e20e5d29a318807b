namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk;

/// <summary>
/// Strongly typed projection of the kiosk configuration. Implemented
/// by the host side.
/// </summary>
public interface IKioskOptions
{
    /// <summary>Optional. Input watch folder.</summary>
    string InputWatchFolder { get; }

    /// <summary>Optional. Root for the archive. Retention is
    /// controlled by <see cref="ArchiveRetentionDays"/> via
    /// <see cref="IKioskShipmentService.PurgeArchivesAsync"/>.</summary>
    string ArchiveRoot { get; }

    /// <summary>Source folder for the scanner output.</summary>
    string ScannerOutputFolder { get; }

    /// <summary>Quantity prints per selected photo.</summary>
    int PhotoCount { get; }

    /// <summary>Square edge for thumbnails.</summary>
    int ThumbnailSize { get; }

    /// <summary>File extensions the kiosk classifies as eligible photos.</summary>
    IReadOnlyList<string> InputExtensions { get; }

    /// <summary>Category the kiosk stamps on new media attachments.</summary>
    string MediaAttachmentCategory { get; }

    /// <summary>Optional. Published confirm endpoint.</summary>
    string ConfirmBaseUrl { get; }

    /// <summary>Background poll interval (seconds).</summary>
    int PollIntervalSeconds { get; }

    /// <summary>Hard cap on per-photo print copies.</summary>
    int MaxCopiesPerPhoto { get; }

    /// <summary>How many times the drain will retry a shipment.</summary>
    int MaxDrainAttempts { get; }

    /// <summary>Retry budget for the slot race during reservation.</summary>
    int MaxReserveAttempts { get; }

    /// <summary>Days an archive folder under
    /// <see cref="ArchiveRoot"/> is retained before
    /// <see cref="IKioskShipmentService.PurgeArchivesAsync"/> deletes it.</summary>
    int ArchiveRetentionDays { get; }

    /// <summary>Grace window in seconds that a confirmed shipment may stay
    /// in flight before it is treated as stale.</summary>
    int InFlightGraceSeconds { get; }

    /// <summary>Hours an awaiting shipment is allowed to linger before it
    /// expires.</summary>
    int AwaitingTtlHours { get; }
}
