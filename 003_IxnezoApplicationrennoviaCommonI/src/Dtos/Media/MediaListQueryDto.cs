/*
 * The optional filter passed to IMediaClient.GetAsync; its one field, SyncedSince, may be left
 * null.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Media;

/// <summary>Filters of a media list.</summary>
public class MediaListQueryDto : IDto
{
    public DateTime? SyncedSince { get; set; }
}
