/*
 * Declares create, modify and delete for media categories, plus paged lookups by id, for the root
 * categories and for the children of one parent id. Single-item writes return one value, while
 * deletes and lookups return value lists.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services
{
    public interface IMediaCategoryService : IService, IDisposable
    {
        IValueResult<MediaCategoryDto> Create(MediaCategoryDto dto);
        IValueResult<MediaCategoryDto> Modify(MediaCategoryDto dto);
        IValuesResult<MediaCategoryDto> Delete(IEnumerable<long> ids);
        IValuesResult<MediaCategoryDto> GetById(IEnumerable<long> ids, Paging paging);
        IValuesResult<MediaCategoryDto> GetRoots(Paging paging);
        IValuesResult<MediaCategoryDto> GetChildren(long parentId, Paging paging);
    }
}
