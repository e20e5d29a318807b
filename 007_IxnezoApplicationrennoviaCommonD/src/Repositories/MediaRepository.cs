using System;
using System.Collections.Generic;
using System.Linq;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Filter;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Data.Repositories
{
    /// <summary>
    /// Repository for the Media entity with IMedia interface support.
    /// </summary>
    public class MediaRepository : SyncedEntityRepository<Media>, IMediaRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MediaRepository"/> class.
        /// </summary>
        /// <param name="context">The database context to use.</param>
        public MediaRepository(RennoViaDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Gets media by file name.
        /// </summary>
        /// <param name="fileName">The file name to search for.</param>
        /// <param name="includeRelated">Whether to include related entities.</param>
        /// <param name="includeTransient">Whether to include transient media.</param>
        /// <returns>The media with the specified file name.</returns>
        public IQueryable<IMedia> GetByFileName(string fileName, bool includeRelated = false, bool includeTransient = false)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                // The always-false predicate gives an empty query that is still an IQueryable.
                // Callers can keep composing onto it the same way as onto a real result.
                return _dbSet.Where(m => false); // Return empty
            }

            // This is an exact, whole-value comparison, so a partial name never matches.
            // Soft-deleted items are always excluded before the transient filter is applied.
            var query = _dbSet.Where(m => m.FileName == fileName && !m.Deleted);
            return ApplyTransientFilter(query, includeTransient);
        }

        /// <summary>
        /// Gets media by external reference.
        /// </summary>
        /// <param name="extRef">The external reference to search for.</param>
        /// <param name="includeRelated">Whether to include related entities.</param>
        /// <param name="includeTransient">Whether to include transient media.</param>
        /// <returns>The media with the specified external reference.</returns>
        public IQueryable<IMedia> GetByExtRef(string extRef, bool includeRelated = false, bool includeTransient = false)
        {
            if (string.IsNullOrWhiteSpace(extRef))
            {
                return _dbSet.Where(m => false); // Return empty
            }

            var query = _dbSet.Where(m => m.ExtRef == extRef && !m.Deleted);
            return ApplyTransientFilter(query, includeTransient);
        }

        /// <summary>
        /// Gets derived media from a source media.
        /// </summary>
        /// <param name="sourceMediaId">The source media ID.</param>
        /// <param name="paging">The paging parameters.</param>
        /// <param name="includeTransient">Whether to include transient media in the results.</param>
        /// <returns>Collection of derived media.</returns>
        public IQueryable<IMedia> GetDerived(long sourceMediaId, Paging paging, bool includeTransient = false)
        {
            if (paging == null)
            {
                throw new ArgumentNullException(nameof(paging));
            }

            var query = _dbSet.Where(m => m.SourceMediaId == sourceMediaId && !m.Deleted);
            query = ApplyTransientFilter(query, includeTransient);

            // Paging is skipped when it is disabled or the page size is zero or negative. In that
            // case every match is returned. Page is zero-based: Page 2 with PageSize 25 skips 50
            // rows and takes rows 51 to 75.
            if (!paging.IsDisabled && paging.PageSize > 0)
            {
                // No OrderBy is applied before Skip and Take. Which rows land on a page therefore
                // depends on the order SQLite returns them in.
                query = query.Skip(paging.Page * paging.PageSize).Take(paging.PageSize);
            }

            return query;
        }

        /// <summary>
        /// Gets raw media.
        /// </summary>
        /// <param name="paging">The paging parameters.</param>
        /// <param name="includeTransient">Whether to include transient media in the results.</param>
        /// <returns>Collection of raw media.</returns>
        public IQueryable<IMedia> GetRawMedia(Paging paging, bool includeTransient = false)
        {
            if (paging == null)
            {
                throw new ArgumentNullException(nameof(paging));
            }

            var query = _dbSet.Where(m => m.IsRaw && !m.Deleted);
            query = ApplyTransientFilter(query, includeTransient);

            if (!paging.IsDisabled && paging.PageSize > 0)
            {
                query = query.Skip(paging.Page * paging.PageSize).Take(paging.PageSize);
            }

            return query;
        }

        /// <summary>
        /// Gets watermarked media.
        /// </summary>
        /// <param name="paging">The paging parameters.</param>
        /// <returns>Collection of watermarked media.</returns>
        public IEnumerable<IMedia> GetWatermarked(Paging paging)
        {
            if (paging == null)
            {
                throw new ArgumentNullException(nameof(paging));
            }

            // Unlike the other lookups, this one applies neither a Deleted check nor the transient
            // filter. Both deleted and transient items are returned.
            var query = _dbSet.Where(m => m.IsWatermarked);

            if (!paging.IsDisabled && paging.PageSize > 0)
            {
                query = query.Skip(paging.Page * paging.PageSize).Take(paging.PageSize);
            }

            // ToList runs the query here, so the caller gets materialized results rather than a
            // composable query.
            return query.ToList();
        }

        /// <summary>
        /// Gets media by storage path.
        /// </summary>
        /// <param name="pathPattern">Storage path pattern to search.</param>
        /// <returns>Collection of media with matching storage paths.</returns>
        public IEnumerable<IMedia> GetByStoragePath(string pathPattern)
        {
            if (string.IsNullOrWhiteSpace(pathPattern))
            {
                return Enumerable.Empty<IMedia>();
            }

            // Remove wildcard for simple string comparison
            pathPattern = pathPattern.Replace("*", "");

            // This query has no Deleted check, no transient filter and no paging.
            return _dbSet
                .Where(m => m.StoragePath.Contains(pathPattern))
                .ToList();
        }

        /// <summary>
        /// Gets media by dimensions.
        /// </summary>
        /// <param name="minWidth">Minimum width</param>
        /// <param name="minHeight">Minimum height</param>
        /// <param name="maxWidth">Maximum width</param>
        /// <param name="maxHeight">Maximum height</param>
        /// <param name="paging">Paging parameters</param>
        /// <returns>Collection of media with matching dimensions</returns>
        public IEnumerable<IMedia> GetByDimensions(int minWidth, int minHeight, int maxWidth, int maxHeight, Paging paging)
        {
            if (paging == null)
            {
                throw new ArgumentNullException(nameof(paging));
            }

            // All four bounds are inclusive. If a minimum is greater than its maximum, nothing
            // matches. This query has no Deleted check or transient filter.
            var query = _dbSet
                .Where(m => m.Width >= minWidth && m.Width <= maxWidth && 
                           m.Height >= minHeight && m.Height <= maxHeight);

            if (!paging.IsDisabled && paging.PageSize > 0)
            {
                query = query.Skip(paging.Page * paging.PageSize).Take(paging.PageSize);
            }

            return query.ToList();
        }

        /// <summary>
        /// Gets media by file size.
        /// </summary>
        /// <param name="minSize">Minimum file size in bytes</param>
        /// <param name="maxSize">Maximum file size in bytes</param>
        /// <returns>Collection of media with file size within range</returns>
        public IEnumerable<IMedia> GetByFileSize(int minSize, int maxSize)
        {
            // Both bounds are inclusive, in bytes, and there is no Deleted check. If minSize is
            // greater than maxSize, the result is empty.
            return _dbSet
                .Where(m => m.FileSize >= minSize && m.FileSize <= maxSize)
                .ToList();
        }

        /// <summary>
        /// Gets media by filter criteria.
        /// </summary>
        /// <param name="filter">Filter criteria</param>
        /// <param name="paging">Paging parameters</param>
        /// <param name="includeTransient">Whether to include transient media in the results.</param>
        /// <returns>Collection of media matching the filter criteria</returns>
        public IQueryable<IMedia> GetByFilter(MediaFilterDto filter, Paging paging, bool includeTransient = false)
        {
            if (filter == null)
            {
                throw new ArgumentNullException(nameof(filter));
            }

            if (paging == null)
            {
                throw new ArgumentNullException(nameof(paging));
            }

            // Deleted items are excluded first. Every later condition narrows the query further,
            // so all set criteria must hold together.
            var query = _dbSet.AsQueryable().Where(m => !m.Deleted);
            // The transient filter is applied before the category step, but the category id lists
            // above do not apply it. A transient source can still bring its derived items into the
            // result.
            query = ApplyTransientFilter(query, includeTransient);

            if (filter.FilterByCategory)
            {
                if (filter.MediaCategoryId.HasValue)
                {
                    var categoryId = filter.MediaCategoryId.Value;
                    // Filtering by category also pulls in derived items whose source image is in
                    // the category. The source ids are loaded into memory here with a separate
                    // query, so they are fixed before the main query runs. EF Core then sends the
                    // list to SQLite as parameters for the IN check below.
                    var categoryMediaIds = _dbSet
                        .Where(m => !m.Deleted && m.MediaCategoryId == categoryId)
                        .Select(m => m.Id)
                        .ToList();

                    // This matches an item either by its own category or by its source's category.
                    // Only one level is followed, so an item derived from a derived item is
                    // matched only through its own category or its direct source.
                    query = query.Where(m => 
                        m.MediaCategoryId == categoryId || 
                        (m.SourceMediaId.HasValue && categoryMediaIds.Contains(m.SourceMediaId.Value)));
                }
                else
                {
                    // With no category id given, the filter means "uncategorized". That covers
                    // top-level items with no category and no source, plus items derived from such
                    // items. A derived item whose source has a category is excluded even when its
                    // own category is null.
                    var uncategorizedMediaIds = _dbSet
                        .Where(m => !m.Deleted && m.MediaCategoryId == null && m.SourceMediaId == null)
                        .Select(m => m.Id)
                        .ToList();

                    // A derived item with its own category set but an uncategorized source still
                    // matches through the second branch. This is because only its source is
                    // checked there.
                    query = query.Where(m => 
                        (m.MediaCategoryId == null && !m.SourceMediaId.HasValue) ||
                        (m.SourceMediaId.HasValue && uncategorizedMediaIds.Contains(m.SourceMediaId.Value)));
                }
            }

            // Each bound is added only when it has a value, so an unset bound leaves that side of
            // the range open. All min and max bounds are inclusive.
            if (filter.MinFileSize.HasValue)
            {
                query = query.Where(m => m.FileSize >= filter.MinFileSize.Value);
            }

            if (filter.MaxFileSize.HasValue)
            {
                query = query.Where(m => m.FileSize <= filter.MaxFileSize.Value);
            }

            // A whitespace-only value is treated as not set. Whether the substring match is
            // case-sensitive depends on SQLite's handling of the generated LIKE or instr
            // expression.
            if (!string.IsNullOrWhiteSpace(filter.FileNameContains))
            {
                query = query.Where(m => m.FileName.Contains(filter.FileNameContains));
            }

            if (filter.MinWidth.HasValue)
            {
                query = query.Where(m => m.Width >= filter.MinWidth.Value);
            }

            if (filter.MaxWidth.HasValue)
            {
                query = query.Where(m => m.Width <= filter.MaxWidth.Value);
            }

            if (filter.MinHeight.HasValue)
            {
                query = query.Where(m => m.Height >= filter.MinHeight.Value);
            }

            if (filter.MaxHeight.HasValue)
            {
                query = query.Where(m => m.Height <= filter.MaxHeight.Value);
            }

            if (filter.MinDpiW.HasValue)
            {
                query = query.Where(m => m.DpiW >= filter.MinDpiW.Value);
            }

            if (filter.MaxDpiW.HasValue)
            {
                query = query.Where(m => m.DpiW <= filter.MaxDpiW.Value);
            }

            if (filter.MinDpiH.HasValue)
            {
                query = query.Where(m => m.DpiH >= filter.MinDpiH.Value);
            }

            if (filter.MaxDpiH.HasValue)
            {
                query = query.Where(m => m.DpiH <= filter.MaxDpiH.Value);
            }

            if (filter.MinColorDepth.HasValue)
            {
                query = query.Where(m => m.ColorDepth >= filter.MinColorDepth.Value);
            }

            if (filter.MaxColorDepth.HasValue)
            {
                query = query.Where(m => m.ColorDepth <= filter.MaxColorDepth.Value);
            }

            if (filter.MinCreated.HasValue)
            {
                query = query.Where(m => m.Created >= filter.MinCreated.Value);
            }

            if (filter.MaxCreated.HasValue)
            {
                query = query.Where(m => m.Created <= filter.MaxCreated.Value);
            }

            if (filter.IsRaw.HasValue)
            {
                query = query.Where(m => m.IsRaw == filter.IsRaw.Value);
            }

            if (filter.IsWatermarked.HasValue)
            {
                query = query.Where(m => m.IsWatermarked == filter.IsWatermarked.Value);
            }

            // Paging is applied last, so Skip and Take count only rows that passed every filter.
            if (!paging.IsDisabled && paging.PageSize > 0)
            {
                query = query.Skip(paging.Page * paging.PageSize).Take(paging.PageSize);
            }

            return query;
        }

        /// <summary>
        /// Creates a new Media entity.
        /// </summary>
        /// <returns>The newly created Media entity.</returns>
        public override Media New()
        {
            return new Media();
        }

        // Explicit interface implementations
        
        /// <summary>
        /// Gets all deleted media.
        /// </summary>
        /// <returns>All deleted media.</returns>
        IQueryable<IMedia> IMediaRepository.GetDeleted()
        {
            return GetDeleted();
        }

        /// <summary>
        /// Gets all transient media.
        /// </summary>
        /// <returns>All transient media.</returns>
        IQueryable<IMedia> IMediaRepository.GetTransient()
        {
            return GetTransient();
        }

        /// <summary>
        /// Creates a new IMedia entity.
        /// </summary>
        /// <returns>The newly created IMedia entity.</returns>
        IMedia IEntityRepository<IMedia>.New()
        {
            return New();
        }

        /// <summary>
        /// Gets a media entity by its ID.
        /// </summary>
        /// <param name="id">The ID of the media entity to retrieve.</param>
        /// <returns>The media entity with the specified ID, or null if not found.</returns>
        IMedia IEntityRepository<IMedia>.Get(long id)
        {
            return Get(id);
        }

        /// <summary>
        /// Gets multiple media entities by their IDs with optional paging.
        /// </summary>
        /// <param name="ids">The IDs of the media entities to retrieve.</param>
        /// <param name="paging">The paging parameters for pagination.</param>
        /// <param name="includeTransient">Whether to include transient media in the results.</param>
        /// <returns>A queryable collection of media entities matching the specified IDs.</returns>
        IQueryable<IMedia> IEntityRepository<IMedia>.GetMore(IEnumerable<long> ids, Paging paging, bool includeTransient)
        {
            return GetMore(ids, paging, includeTransient);
        }

        /// <summary>
        /// Queries media entities with optional paging and filtering.
        /// </summary>
        /// <param name="paging">The paging parameters for pagination.</param>
        /// <param name="includeTransient">Whether to include transient media in the results.</param>
        /// <returns>A queryable collection of media entities.</returns>
        IQueryable<IMedia> IEntityRepository<IMedia>.Query(Paging paging, bool includeTransient)
        {
            return Query(paging, includeTransient);
        }

        /// <summary>
        /// Updates an existing media entity.
        /// </summary>
        /// <param name="entity">The media entity to update.</param>
        void IEntityRepository<IMedia>.Update(IMedia entity)
        {
            // The cast requires the concrete Media type. Any other IMedia implementation throws
            // InvalidCastException.
            Update((Media)entity);
        }

        /// <summary>
        /// Marks a media entity for deletion.
        /// </summary>
        /// <param name="entity">The media entity to delete.</param>
        void IEntityRepository<IMedia>.Delete(IMedia entity)
        {
            // Any IMedia that is not a Media throws InvalidCastException here.
            Delete((Media)entity);
        }
    }
}
