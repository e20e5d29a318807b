/*
 * Keeps tag membership per media: tags are passed in by name and read back as ITag objects.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories
{
    // Media TagPool membership. Stored as MediaTag rows in the _MetaDataBase DB
    // (ISyncedSite scope, same DB as WebPage). One tag claimed by many medias,
    // one media can carry many tags.
    public interface IMediaTagRepository
    {
        IReadOnlyList<ITag> GetTags(long mediaId);
        /// <summary>
        /// Takes the full set of names for one media, unlike AddTag and RemoveTag, which each
        /// change one name.
        /// </summary>
        void SetTags(long mediaId, IEnumerable<string> tagNames);
        void AddTag(long mediaId, string tagName);
        void RemoveTag(long mediaId, string tagName);
    }
}
