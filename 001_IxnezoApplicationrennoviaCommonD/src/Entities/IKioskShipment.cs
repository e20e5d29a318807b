using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

/// <summary>
/// One kiosk photo shipment: reserved at the shop under its aggregation key, archived locally,
/// confirmed by the customer, then staged for printing.
/// </summary>
public interface IKioskShipment : IIdEntity, IBaseEntity, ITrackedEntity
{
    string AggregationKey { get; set; }
    KioskShipmentStatus Status { get; set; }
    string ArchiveFolderPath { get; set; }
    int PhotoCount { get; set; }
    string ConfirmUrl { get; set; }
    DateTime? ConfirmedAt { get; set; }
    DateTime? StagedAt { get; set; }
    int Attempts { get; set; }
    string? LastDrainError { get; set; }
    bool IsAcknowledged { get; set; }
    DateTime? ArchivePurgedAt { get; set; }
}
