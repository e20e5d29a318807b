/*
 * One media category as IMediaCategoryClient lists, creates and updates it.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.MediaCategories;

/// <summary>A media category as the shop syncs it.</summary>
public class MediaCategorySyncDto : IDto
{
    public long? PmnfId { get; set; }
    /// <summary>
    /// WpId is the shop id that the client's GetByIdAsync, UpdateAsync and DeleteAsync take.
    /// </summary>
    public long WpId { get; set; }
    public string? ExtRef { get; set; }
    public string? Name { get; set; }
    public string? Code { get; set; }
    /// <summary>
    /// The parent can be given by ParentPmnfId or by ParentExtRef; both are nullable, so a category
    /// may have neither.
    /// </summary>
    public long? ParentPmnfId { get; set; }
    public string? ParentExtRef { get; set; }
    public int SyncVersion { get; set; }
    public DateTime? LastSynced { get; set; }
    public SyncSourceEnum SyncSource { get; set; }
    public bool Deleted { get; set; }
}
