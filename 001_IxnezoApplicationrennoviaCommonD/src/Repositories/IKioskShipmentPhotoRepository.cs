using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

/// <summary>
/// PrintPageService-side repo for the buffered Shop manifest. Same DB
/// file as IKioskShipmentRepository (PrintPageService.db) but distinct
/// concerns.
/// </summary>
public interface IKioskShipmentPhotoRepository
{
    /// <summary>Insert one photo row. Returns the new Id.</summary>
    long Add(IKioskShipmentPhoto photo);

    /// <summary>
    /// Bulk insert. Used at ingest time when the unpack worker has
    /// collected every photo from the manifest.
    /// </summary>
    void AddRange(IEnumerable<IKioskShipmentPhoto> photos);

    /// <summary>
    /// Update one photo row's workflow fields — UploadedAt, MediaId,
    /// JobId, Status, ErrorMessage. Ingest fields are immutable.
    /// </summary>
    void Update(IKioskShipmentPhoto photo);

    /// <summary>All photos for a shipment (paged), ordered by PhotoIndex.</summary>
    IReadOnlyList<IKioskShipmentPhoto> GetPhotos(long shipmentId, IPaging paging);

    /// <summary>Set the copies count on a single photo.</summary>
    void SetPhotoCopies(long shipmentId, int photoIndex, int copies);
}
