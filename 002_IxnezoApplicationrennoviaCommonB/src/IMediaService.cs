/*
 * Declares media operations: creating a media from a file name and stream, updating and deleting,
 * paged lookups by id, file name or filter, resolving thumbnail paths, and linking many medias to
 * one category at once.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Filter;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services
{
    public interface IMediaService : IService, IDisposable
    {
        /// <summary>
        /// Takes a stream rather than a path. Optional arguments give a watermark flag, a source
        /// media id and a sync state id, all left off by default.
        /// </summary>
        ValueResult<MediaDto> Create(string fileName, Stream fileStream, bool isWatermarked = false, long? sourceMediaId = null, long? syncStateId = null);
        ValueResult<MediaDto> Modify(MediaDto dtoMedia);
        ValuesResult<MediaDto> Delete(long mediaId);
        /// <summary>
        /// GetById takes a single id but returns a paged value list, the same shape as GetByIds.
        /// The includeRelated and includeTransient flags default to false.
        /// </summary>
        ValuesResult<MediaDto> GetById(long mediaId, Paging paging, bool includeRelated = false);
        ValuesResult<MediaDto> GetByIds(IEnumerable<long> mediaIds, Paging paging, bool includeRelated = false);
        ValuesResult<MediaDto> GetByFileName(string fileName, Paging paging, bool includeRelated = false, bool includeTransient = false);
        ValuesResult<MediaDto> GetByFilter(MediaFilterDto dtoFilterMedia, Paging paging, bool includeRelated = false, bool includeTransient = false);
        ValuesResult<MediaThumbnailInfoDto> ResolveThumbnailPaths(IEnumerable<long> mediaIds, Paging paging);

        /// <summary>
        /// Bulk-assign a single category to many medias in one SetBased statement.
        /// Medias already in the category are skipped by the anti-join prefilter so
        /// repeated dialog submits (or double-clicks) do not throw
        /// <c>UQ_MediaMediaCategory</c>. New rows inherit
        /// <c>MediaCategory.WatermarkType</c> and <c>WatermarkFile</c>.
        /// Returns one <see cref="MediaDto"/> per newly created link with populated
        /// dimensions and pixel format.
        /// </summary>
        ValuesResult<MediaDto> AssignMediasToCategory(long mediaCategoryId, IEnumerable<long> mediaIds);
    }
}
