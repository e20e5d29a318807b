/*
 * One photo in IKioskClient.FinalizeAggregationAsync and in KioskStatusDto.Photos; it shares
 * PhotoIndex and Copies with IKioskShipmentPhoto.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Kiosk;

/// <summary>One uploaded photo of a kiosk aggregation.</summary>
public class KioskPhotoCreateDto : IDto
{
    public int PhotoIndex { get; set; }
    /// <summary>
    /// A shop media id, such as the WpId that IMediaClient.UploadAsync returns.
    /// </summary>
    public long MediaId { get; set; }
    public string FileName { get; set; } = string.Empty;
    public int Copies { get; set; }
}
