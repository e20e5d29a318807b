using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

/// <summary>
/// One photo of a kiosk shipment, found by its shipment and PhotoIndex.
/// </summary>
public interface IKioskShipmentPhoto : IIdEntity, IBaseEntity, ITrackedEntity
{
    long ShipmentId { get; set; }
    int PhotoIndex { get; set; }
    string OriginalFileName { get; set; }
    string LocalOriginalPath { get; set; }
    string? ThumbnailPath { get; set; }
    long AttachmentId { get; set; }
    int Copies { get; set; }
}
