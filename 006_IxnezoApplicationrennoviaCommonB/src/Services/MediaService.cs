using Ixnezo.Application.rennovia.Common.Data.Itfc;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Filter;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;

namespace Ixnezo.Application.rennovia.Common.Business.Services;

public class MediaService : BaseService, IMediaService
{
    private readonly IMediaRepository _mediaRepository;
    private readonly IMediaCategoryRepository _mediaCategoryRepository;

    public MediaService(ILogger<MediaService> logger,
                         IMediaRepository mediaRepository,
                         IMediaCategoryRepository mediaCategoryRepository,
                         IMapper mapper, IOption option) : base(logger, mapper, option)
    {
        _mediaRepository = mediaRepository ?? throw new ArgumentNullException(nameof(mediaRepository));
        _mediaCategoryRepository = mediaCategoryRepository ?? throw new ArgumentNullException(nameof(mediaCategoryRepository));
    }

    #region Public methods
    public ValueResult<MediaDto> Create(string fileName, Stream fileStream, 
                                          bool isWatermarked = false, long? sourceMediaId = null, long? syncStateId = null)
    {
        return Operation(() =>
        {
            if (string.IsNullOrWhiteSpace(fileName))
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "File name");

            if (fileStream == null || !fileStream.CanRead)
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "File stream is invalid");

            // Duplicates are checked by the original file name, with transient media included.
            // Since the file is stored under a new Guid name, this check is the only thing that
            // keeps one upload name from being stored twice.
            var existingMedia = _mediaRepository.GetByFileName(fileName, false, true).Any();
            if (existingMedia)
                throw new CodeException(ErrorCodes.Data.DataAlreadyExists, $"Media with fileName '{fileName}'");

            // Извличане на файлово разширение от оригиналното име
            var fileExtension = Path.GetExtension(fileName);

            // Генериране на уникално име на файл с оригиналното разширение
            var uniqueFileName = $"{Guid.NewGuid()}{fileExtension}";

            // Генериране на път за съхранение: {Root}\YYYY\MM\DD\uniqueFileName
            var now = DateTime.Now;
            var datePath = Path.Combine(now.Year.ToString("D4"), now.Month.ToString("D2"), now.Day.ToString("D2"));
            var storageDirectory = Path.Combine(Option.MediaRepositoryPath, datePath);

            // Създаване на директория ако не съществува
            if (!Directory.Exists(storageDirectory))
            {
                Directory.CreateDirectory(storageDirectory);
                Logger.LogInformation("Created media directory: {DirectoryPath}", storageDirectory);
            }

            // Пълен път до файла
            var fullFilePath = Path.Combine(storageDirectory, uniqueFileName);

            // Относителен път за съхранение в БД (без корена)
            var storagePath = Path.Combine(datePath, uniqueFileName);

            // Инициализация на променливи за свойствата
            int fileSize = 0;
            int width = 0;
            int height = 0;
            int colorDepth = 0;
            int dpiH = 0;
            int dpiW = 0;

            try
            {
                // Запазване на физическия файл - презаписване ако съществува
                using (var fileStreamOut = new FileStream(fullFilePath, FileMode.Create, FileAccess.Write))
                {
                    // The stream must be seekable, because setting Position throws on a
                    // non-seekable stream even when CanRead is true.
                    fileStream.Position = 0; // Нулиране на позицията
                    fileStream.CopyTo(fileStreamOut);
                    Logger.LogInformation("Saved media file: {FilePath}", fullFilePath);
                }

                // Получаване размера на файла
                var fileInfo = new FileInfo(fullFilePath);
                // The cast to int overflows silently for files of 2 GiB or more.
                fileSize = (int)fileInfo.Length;

                // Извличане на свойства на изображението чрез ImageSharp
                try
                {
                    using (var image = Image.Load(fullFilePath))
                    {
                        width = image.Width;
                        height = image.Height;

                        // Извличане на DPI от метаданните
                        var metadata = image.Metadata;
                        dpiW = (int)Math.Round(metadata.HorizontalResolution);
                        dpiH = (int)Math.Round(metadata.VerticalResolution);

                        // Изчисляване на цветова дълбочина
                        colorDepth = CalculateColorDepth(image);
                    }
                }
                catch (Exception exImage)
                {
                    Logger.LogWarning($"Failed to extract image properties from '{fileName}': {exImage.Message}");
                    // Продължаваме със стойност 0 за свойствата
                }

                // Създаване на обект за медията
                IMedia media = _mediaRepository.New();
                media.FileName = fileName;
                media.Name = Path.GetFileNameWithoutExtension(fileName);
                media.SourceMediaId = sourceMediaId;
                media.FileSize = fileSize;
                media.Width = width;
                media.Height = height;
                media.ColorDepth = colorDepth;
                media.DpiW = dpiW;
                media.DpiH = dpiH;
                // Any media created with a source id counts as derived, and derived media never
                // get a thumbnail of their own.
                media.IsRaw = !sourceMediaId.HasValue; // Raw ако няма SourceMediaId
                media.IsWatermarked = isWatermarked;
                media.StoragePath = storagePath;

                // Set SyncStateId in entity before update
                if (syncStateId.HasValue)
                {
                    media.SyncStateId = syncStateId.Value;
                    Logger.LogDebug("Set SyncStateId={SyncStateId} for transient media: {FileName}", syncStateId.Value, fileName);
                }

                try
                {
                    _mediaRepository.Update(media);
                    Logger.LogInformation("Saved media to database: ID={MediaId}, FileName={FileName}, Transient={IsTransient}",
                        media.Id, fileName, syncStateId.HasValue);
                }
                catch
                {
                    // Database save failed - delete the orphaned physical file
                    Logger.LogError("Database save failed, cleaning up physical file: {FilePath}", fullFilePath);
                    try
                    {
                        if (File.Exists(fullFilePath))
                        {
                            File.Delete(fullFilePath);
                            Logger.LogInformation("Cleaned up orphaned file: {FilePath}", fullFilePath);
                        }
                    }
                    catch (Exception cleanupEx)
                    {
                        Logger.LogWarning("Failed to cleanup orphaned file {FilePath}: {Error}", fullFilePath, cleanupEx.Message);
                    }
                    throw; // Re-throw original database exception
                }

                // Генериране на thumbnail дериватив (само за raw media, не за производни thumbnails)
                if (!sourceMediaId.HasValue && Option.MediaThumbnailWidth > 0 && Option.MediaThumbnailHeight > 0)
                {
                    try
                    {
                        GenerateAndSaveThumbnail(media.Id, fullFilePath, fileName, syncStateId);
                        Logger.LogInformation("Generated thumbnail for raw media: ID={MediaId}", media.Id);
                    }
                    catch (Exception thumbEx)
                    {
                        Logger.LogWarning("Failed to generate thumbnail for media ID={MediaId}: {Error}", media.Id, thumbEx.Message);
                    }
                }

                // Mapping към DTO
                var dto = Mapper.Map<MediaDto>(media);
                dto.Transient = syncStateId.HasValue;
                return ValueResult<MediaDto>.Success(dto);
            }
            catch (Exception ex)
            {
                // При грешка изтриваме създадения файл само при IO проблеми
                if (ex is IOException || ex is UnauthorizedAccessException)
                {
                    try
                    {
                        if (File.Exists(fullFilePath))
                        {
                            File.Delete(fullFilePath);
                        }
                    }
                    catch
                    {
                        // Игнорираме грешки при почистване
                    }
                }
                throw;
            }
        }, nameof(Create));
    }

    public ValuesResult<MediaDto> Delete(long mediaId)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Deleting media with ID: {MediaId}", mediaId);

            // Проверка дали медията съществува
            var existingMedia = _mediaRepository.Get(mediaId);
            if (existingMedia == null)
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Media with ID {mediaId}");

            // Get full tree of media to delete (recursively)
            var mediaTreeToDelete = new List<IMedia>();
            // Children are added to the list before their parents, so derived records are deleted
            // before the record they point to through SourceMediaId.
            CollectMediaTreeForDeletion(mediaId, mediaTreeToDelete);

            Logger.LogInformation("Found {Count} media items to delete (including children)", mediaTreeToDelete.Count);

            // Mapping към DTO помощен списък
            var dtoList = new List<MediaDto>();

            // Collect StoragePath values BEFORE deletion (for file cleanup later)
            var storagePathsToDelete = new List<string>();

            try
            {
                // Delete database records first
                foreach (var media in mediaTreeToDelete)
                {
                    // Add to result list
                    var dto = Mapper.Map<MediaDto>(media);
                    dtoList.Add(dto);

                    // Save StoragePath BEFORE deletion
                    if (!string.IsNullOrWhiteSpace(media.StoragePath))
                    {
                        storagePathsToDelete.Add(media.StoragePath);
                    }

                    // Delete database record from repository
                    _mediaRepository.Delete(media.Id);
                    Logger.LogInformation("Media deleted from database: ID={MediaId}, FileName={FileName}", media.Id, media.FileName);
                }

                // Delete physical files AFTER all database deletions complete successfully
                foreach (var storagePath in storagePathsToDelete)
                {
                    DeletePhysicalFileByPath(storagePath);
                }

                Logger.LogInformation("Successfully deleted {Count} media items in total", dtoList.Count);
                return ValuesResult<MediaDto>.Success(dtoList);
            }
            catch (Exception ex)
            {
                Logger.LogError("Error during delete operation: {Error}", ex.Message);
                throw;
            }
        }, nameof(Delete));
    }

    public ValuesResult<MediaDto> GetByFileName(string fileName, Paging paging, bool includeRelated = false,
                                                                                  bool includeTransient = false)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Getting media by fileName: {FileName}, Paging: {Paging}", fileName, paging);

            if (string.IsNullOrWhiteSpace(fileName))
                throw new CodeException(ErrorCodes.Validation.RequiredFieldMissing, "File name");

            if (paging == null)
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Paging cannot be null");

            // Взимаме IQueryable от репозиторито за оптимизация
            var mediasQuery = _mediaRepository.GetByFileName(fileName, includeRelated, includeTransient);
            var dtoList = Mapper.Map<IEnumerable<MediaDto>>(paging.IsDisabled
                ? mediasQuery
                : mediasQuery.Skip(paging.Page * paging.PageSize).Take(paging.PageSize));

            Logger.LogInformation("Found {Count} media items with fileName: {FileName}", dtoList.Count(), fileName);
            return ValuesResult<MediaDto>.Success(dtoList);
        }, nameof(GetByFileName));
    }


    public ValuesResult<MediaDto> GetByFilter(MediaFilterDto dtoFilterMedia, Paging paging, 
                                                                            bool includeRelated = false, bool includeTransient = false)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Getting media by filter, Paging: {Paging}, IncludeTransient: {IncludeTransient}",
                paging, includeTransient);

            if (dtoFilterMedia == null)
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Filter cannot be null");

            if (paging == null)
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Paging cannot be null");

            // Взимаме IQueryable от репозиторито за оптимизация
            var mediaList = _mediaRepository.GetByFilter(dtoFilterMedia, paging, includeTransient).ToList();
            var dtoList = new List<MediaDto>();
            foreach (var media in mediaList)
            {
                var dto = Mapper.Map<MediaDto>(media);
                // Transient is inferred here from SyncStateId being positive, while Create sets it
                // from whether a sync state id was passed in.
                dto.Transient = media.SyncStateId > 0;
                dtoList.Add(dto);
            }

            Logger.LogInformation("Found {Count} media items matching filter", dtoList.Count);
            return ValuesResult<MediaDto>.Success(dtoList);
        }, nameof(GetByFilter));
    }

    public ValuesResult<MediaDto> GetById(long mediaId, Paging paging, bool includeRelated = false)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Getting media by ID: {MediaId}, Paging: {Paging}", mediaId, paging);

            if (paging == null)
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Paging cannot be null");

            var media = _mediaRepository.Get(mediaId);

            var dtoList = new List<MediaDto>();
            if (media != null)
            {
                var dto = Mapper.Map<MediaDto>(media);
                dtoList.Add(dto);
            }

            // Apply skip and take based on paging parameters
            if (!paging.IsDisabled && dtoList.Count > 0)
            {
                // The list holds at most one item, so only page 0 can return it. Any Page of 1 or
                // more skips it and yields an empty list.
                dtoList = dtoList.Skip(paging.Page * paging.PageSize).Take(paging.PageSize).ToList();
            }

            Logger.LogInformation("Found {Count} media items with ID: {MediaId}", dtoList.Count, mediaId);
            return ValuesResult<MediaDto>.Success(dtoList);
        }, nameof(GetById));
    }

    public ValuesResult<MediaDto> GetByIds(IEnumerable<long> mediaIds, Paging paging, bool includeRelated = false)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Getting media by IDs: {MediaIds}, Paging: {Paging}", string.Join(", ", mediaIds ?? Enumerable.Empty<long>()), paging);

            if (paging == null)
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Paging cannot be null");

            // A null or empty id list returns an empty success before the repository is queried.
            // Paging is still required, because it is checked first.
            if (mediaIds == null || !mediaIds.Any())
                return ValuesResult<MediaDto>.Success(Enumerable.Empty<MediaDto>());
         
            // Get media objects from repository
            var mediaList = _mediaRepository.GetMore(mediaIds, paging, false);

            // Map to DTOs
            var dtoList = Mapper.Map<IEnumerable<MediaDto>>(mediaList);

            Logger.LogInformation("Found {Count} media items", dtoList.Count());
            return ValuesResult<MediaDto>.Success(dtoList);
        }, nameof(GetByIds));
    }

    public ValueResult<MediaDto> Modify(MediaDto dtoMedia)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Modifying media with ID: {MediaId}", dtoMedia?.Id);

            if (dtoMedia == null)
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Media DTO cannot be null");

            var existingMedia = _mediaRepository.Get(dtoMedia.Id);
            if (existingMedia == null)
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"Media with ID {dtoMedia.Id}");

            // Mapping на DTO към съществуващия обект - запазва се същият екземпляр
            Mapper.Map(dtoMedia, existingMedia);

            // Задаваме Changed на текущото време в UTC
            existingMedia.Changed = DateTime.UtcNow;

            _mediaRepository.Update(existingMedia);

            // Mapping обратно към DTO
            var updatedDto = Mapper.Map<MediaDto>(existingMedia);

            Logger.LogInformation("Media modified successfully with ID: {MediaId}", updatedDto.Id);
            return ValueResult<MediaDto>.Success(updatedDto);
        }, nameof(Modify));
    }

    public ValuesResult<MediaThumbnailInfoDto> ResolveThumbnailPaths(IEnumerable<long> mediaIds, Paging paging)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Resolving thumbnail paths for {Count} media IDs", mediaIds?.Count() ?? 0);

            // Here the empty check comes before the paging check, so an empty id list with null
            // paging still succeeds. GetByIds checks in the opposite order.
            if (mediaIds == null || !mediaIds.Any())
                return ValuesResult<MediaThumbnailInfoDto>.Success(Enumerable.Empty<MediaThumbnailInfoDto>());

            if (paging == null)
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Paging cannot be null");

            // Cache the media repository path
            var mediaRepositoryPath = Option.MediaRepositoryPath ?? string.Empty;

            // Get media objects from repository
            var mediaIdsList = mediaIds.ToList();
            var mediaList = _mediaRepository.GetMore(mediaIdsList, paging, false).ToList();

            // Identify raw media that needs derived lookup
            var rawMediaIds = mediaList.Where(m => m.IsRaw).Select(m => m.Id).ToList();

            // For each raw media, do a lookup for its derived thumbnails
            Dictionary<long, string?> derivedThumbnailPaths = new();
            if (rawMediaIds.Any())
            {
                foreach (var rawMediaId in rawMediaIds)
                {
                    // Get derived media (thumbnails) where SourceMediaId = rawMediaId
                    // Take the first non-raw one that has a storage path
                    var derivedMedia = _mediaRepository.GetDerived(rawMediaId, new Paging(0, 10), false)
                        .ToList()
                        .FirstOrDefault(d => !d.IsRaw && !string.IsNullOrEmpty(d.StoragePath));
                    if (derivedMedia != null)
                    {
                        derivedThumbnailPaths[rawMediaId] = derivedMedia.StoragePath;
                    }
                }
            }

            // Build the result list
            var result = new List<MediaThumbnailInfoDto>();
            foreach (var media in mediaList)
            {
                string? thumbnailPath = null;

                if (media.IsRaw)
                {
                    // Use derived media path if found
                    if (derivedThumbnailPaths.TryGetValue(media.Id, out var derivedPath))
                    {
                        // Concatenate root + storage path
                        thumbnailPath = Path.Combine(mediaRepositoryPath, derivedPath.Replace('/', Path.DirectorySeparatorChar));
                    }
                }
                else
                {
                    // Not raw - concatenate root + storage path
                    if (!string.IsNullOrEmpty(media.StoragePath))
                    {
                        thumbnailPath = Path.Combine(mediaRepositoryPath, media.StoragePath.Replace('/', Path.DirectorySeparatorChar));
                    }
                }

                result.Add(new MediaThumbnailInfoDto
                {
                    MediaId = media.Id,
                    ThumbnailPath = thumbnailPath
                });
            }

            Logger.LogInformation("Resolved {Count} thumbnail paths", result.Count);
            return ValuesResult<MediaThumbnailInfoDto>.Success(result);
        }, nameof(ResolveThumbnailPaths));
    }

    public ValuesResult<MediaDto> AssignMediasToCategory(long mediaCategoryId, IEnumerable<long> mediaIds)
    {
        return Operation(() =>
        {
            Logger.LogInformation("Assigning {Count} media items to category ID: {CategoryId}",
                mediaIds?.Count() ?? 0, mediaCategoryId);

            if (mediaIds == null || !mediaIds.Any())
                throw new CodeException(ErrorCodes.Validation.InvalidArgument, "Media IDs collection cannot be null or empty");

            // Проверка дали категорията съществува
            var category = _mediaCategoryRepository.Get(mediaCategoryId);
            if (category == null)
                throw new CodeException(ErrorCodes.Data.DataNotFound, $"MediaCategory with ID {mediaCategoryId}");

            var assignedMedias = new List<MediaDto>();
            var errors = new List<IError>();

            // Итериране през всички ID-та в колекцията
            foreach (var mediaId in mediaIds.ToList())
            {
                var media = _mediaRepository.Get(mediaId);
                if (media == null)
                {
                    Logger.LogWarning("Media with ID {MediaId} not found, skipping", mediaId);
                    errors.Add(new Error($"Media with ID {mediaId} not found", 1000, ErrorLevelEnum.Warning));
                    continue;
                }

                // Проверка дали media има SourceMediaId (не е raw media)
                // Забранява се присвояване на derived media (като thumbnails) към категории
                if (media.SourceMediaId != null)
                {
                    Logger.LogWarning("Media with ID {MediaId} has SourceMediaId={SourceId}, cannot assign derived media to category. Skipping.",
                        mediaId, media.SourceMediaId.Value);
                    errors.Add(new Error(
                        $"Media with ID {mediaId} (FileName={media.FileName}) has SourceMediaId={media.SourceMediaId.Value}, cannot assign derived media to category",
                        4003, ErrorLevelEnum.Warning));
                    continue;
                }

                // Присвояване на категорията
                media.MediaCategoryId = mediaCategoryId;
                _mediaRepository.Update(media);

                // Mapping към DTO
                var dto = Mapper.Map<MediaDto>(media);
                assignedMedias.Add(dto);

                Logger.LogInformation("Assigned media ID {MediaId} (FileName={FileName}) to category ID {CategoryId}",
                    media.Id, media.FileName, mediaCategoryId);
            }

            Logger.LogInformation("Successfully assigned {Count} media items to category ID {CategoryId}. {WarningCount} items skipped.",
                assignedMedias.Count, mediaCategoryId, errors.Count);

            // Връщане на резултат с възникнали грешки (или пълен успех ако няма грешки)
            return new ValuesResult<MediaDto>(assignedMedias, isSuccess: true, errors: errors);
                                              
        }, nameof(AssignMediasToCategory));
    }

    #endregion

    #region Private methods
    private int CalculateColorDepth(Image image)
    {
        // ImageSharp предоставя информация за pixel type
        var pixelType = image.PixelType;

        // BitsPerPixel е бит дълбочина за изображението
        if (pixelType.BitsPerPixel > 0)
        {
            return pixelType.BitsPerPixel;
        }

        // Резервна стойност ако не можем да определим
        return 24; // Обикновено 24-bit (8-bit RGB канали)
    }

    /// <summary>
    /// Recursively collects all media related to the specified mediaId into the result list.
    /// This includes the media itself and all recursively related derived media.
    /// </summary>
    /// <param name="mediaId">The media ID to process.</param>
    /// <param name="result">The list to collect all related media entities into.</param>
    private void CollectMediaTreeForDeletion(long mediaId, List<IMedia> result)
    {
        // Get the media entity
        var media = _mediaRepository.Get(mediaId);
        if (media == null)
            return;

        // First, find all direct children (derived media)
        // We need to recursively visit each child.
        foreach (var derived in _mediaRepository.GetDerived(mediaId, new Paging(0, 0), includeTransient: false))
        {
            CollectMediaTreeForDeletion(derived.Id, result);
        }

        // Add current media to the list after its children have been collected.
        // This ensures that children occur in the list before their parents.
        result.Add(media);
    }

    /// <summary>
    /// Generates thumbnail derivative for raw media, applies watermark if configured,
    /// and saves the thumbnail as a new Media entity linked via SourceMediaId.
    /// </summary>
    private void GenerateAndSaveThumbnail(long sourceMediaId, string sourceFilePath, string originalFileName, long? syncStateId = null)
    {
        // Extract file extension from original filename
        var fileExtension = Path.GetExtension(originalFileName);
        var thumbnailUniqueName = $"{Guid.NewGuid()}_thumb{fileExtension}";
        // The record's FileName is the original base name plus "_thumb", while the file on disk
        // gets its own Guid name. For "card.png" this gives a record named "card_thumb.png" and a
        // file named "{guid}_thumb.png".
        var thumbnailFileName = Path.GetFileNameWithoutExtension(originalFileName) + "_thumb";

        // Generate storage path for thumbnail (same date-based folder as original)
        var now = DateTime.Now;
        var thumbDatePath = Path.Combine(now.Year.ToString("D4"), now.Month.ToString("D2"), now.Day.ToString("D2"));
        var thumbStorageDirectory = Path.Combine(Option.MediaRepositoryPath, thumbDatePath);
        if (!Directory.Exists(thumbStorageDirectory))
        {
            Directory.CreateDirectory(thumbStorageDirectory);
        }

        var thumbFullPath = Path.Combine(thumbStorageDirectory, thumbnailUniqueName);
        var thumbStoragePath = Path.Combine(thumbDatePath, thumbnailUniqueName);

        int thumbWidth, thumbHeight, thumbFileSize, thumbColorDepth, thumbDpiH, thumbDpiW;
        bool thumbIsWatermarked = false;

        // Load original image and create thumbnail
        using (var image = Image.Load(sourceFilePath))
        {
            // Calculate thumbnail dimensions while maintaining aspect ratio
            int maxWidth = Option.MediaThumbnailWidth;
            int maxHeight = Option.MediaThumbnailHeight;

            double widthRatio = (double)maxWidth / image.Width;
            double heightRatio = (double)maxHeight / image.Height;
            double ratio = Math.Min(widthRatio, heightRatio);

            // Both sides scale by the smaller ratio, so the image fits inside the box and keeps
            // its aspect ratio. For example, a 4000x3000 source in a 200x200 box gives ratios 0.05
            // and 0.0667, so 0.05 is used and the thumbnail is 200x150. The casts truncate, and a
            // ratio above 1 enlarges a source that is smaller than the box.
            thumbWidth = (int)(image.Width * ratio);
            thumbHeight = (int)(image.Height * ratio);

            image.Mutate(x => x.Resize(thumbWidth, thumbHeight));

            // Apply watermark overlay if configured
            var watermarkPath = Option.WatermarkFilePath;
            if (!string.IsNullOrWhiteSpace(watermarkPath) && File.Exists(watermarkPath))
            {
                try
                {
                    using (var watermarkImage = Image.Load(watermarkPath))
                    {
                        // Calculate watermark size: 25% of thumbnail, respecting aspect ratio
                        int maxWmWidth = (int)(thumbWidth * 0.25);
                        int maxWmHeight = (int)(thumbHeight * 0.25);

                        // Ensure minimum size
                        maxWmWidth = Math.Max(maxWmWidth, 20);
                        maxWmHeight = Math.Max(maxWmHeight, 20);

                        double wmWidthRatio = (double)maxWmWidth / watermarkImage.Width;
                        double wmHeightRatio = (double)maxWmHeight / watermarkImage.Height;
                        double wmRatio = Math.Min(wmWidthRatio, wmHeightRatio);

                        // The watermark is only ever shrunk to fit the box, never enlarged. Each
                        // side stays at least 1 px.
                        if (wmRatio < 1.0)
                        {
                            int scaledWidth = Math.Max((int)(watermarkImage.Width * wmRatio), 1);
                            int scaledHeight = Math.Max((int)(watermarkImage.Height * wmRatio), 1);
                            watermarkImage.Mutate(x => x.Resize(scaledWidth, scaledHeight));
                        }

                        // Calculate position: bottom-right corner with a margin of 2% of the thumbnail width
                        int margin = Math.Max(5, (int)(thumbWidth * 0.02)); // Minimum 5 pixels

                        // The position is clamped at 0, so a watermark larger than the thumbnail
                        // starts at the top-left corner instead of getting a negative offset.
                        int wmPosX = Math.Max(0, thumbWidth - watermarkImage.Width - margin);
                        int wmPosY = Math.Max(0, thumbHeight - watermarkImage.Height - margin);

                        // Draw watermark onto thumbnail with 50% transparency
                        image.Mutate(ctx => ctx.DrawImage(watermarkImage, new SixLabors.ImageSharp.Point(wmPosX, wmPosY), 0.5f));

                        thumbIsWatermarked = true;
                        Logger.LogInformation("Applied watermark to thumbnail for media ID={MediaId}", sourceMediaId);
                    }
                }
                catch (Exception wmEx)
                {
                    Logger.LogWarning("Failed to apply watermark to thumbnail for media ID={MediaId}: {Error}",
                        sourceMediaId, wmEx.Message);
                    // Continue with non-watermarked thumbnail
                }
            }

            // Extract thumbnail properties
            var metadata = image.Metadata;
            thumbDpiW = (int)Math.Round(metadata.HorizontalResolution);
            thumbDpiH = (int)Math.Round(metadata.VerticalResolution);
            thumbColorDepth = CalculateColorDepth(image);

            // Save thumbnail file
            image.Save(thumbFullPath);
        }

        // Get thumbnail file size
        var thumbFileInfo = new FileInfo(thumbFullPath);
        // This is the size of the thumbnail file as saved, taken after any watermark was applied.
        thumbFileSize = (int)thumbFileInfo.Length;

        // Create thumbnail Media entity
        IMedia thumbMedia = _mediaRepository.New();
        thumbMedia.FileName = thumbnailFileName + fileExtension;
        thumbMedia.Name = thumbnailFileName;
        // The SourceMediaId link makes this thumbnail part of the tree that Delete removes
        // together with the raw media.
        thumbMedia.SourceMediaId = sourceMediaId; // Link to original raw media
        thumbMedia.FileSize = thumbFileSize;
        thumbMedia.Width = thumbWidth;
        thumbMedia.Height = thumbHeight;
        thumbMedia.ColorDepth = thumbColorDepth;
        thumbMedia.DpiW = thumbDpiW;
        thumbMedia.DpiH = thumbDpiH;
        thumbMedia.IsRaw = false; // Thumbnail is derived, not raw
        thumbMedia.IsWatermarked = thumbIsWatermarked;
        thumbMedia.StoragePath = thumbStoragePath;

        // Set SyncStateId in entity before update
        if (syncStateId.HasValue)
        {
            thumbMedia.SyncStateId = syncStateId.Value;
        }

        try
        {
            _mediaRepository.Update(thumbMedia);
            Logger.LogInformation("Saved thumbnail to database: ID={ThumbId}, SourceMediaId={SourceId}",
                thumbMedia.Id, sourceMediaId);
        }
        catch
        {
            // Database save failed - delete the orphaned physical file
            Logger.LogError("Thumbnail database save failed, cleaning up physical file: {FilePath}", thumbFullPath);
            try
            {
                if (File.Exists(thumbFullPath))
                {
                    File.Delete(thumbFullPath);
                }
            }
            catch (Exception cleanupEx)
            {
                Logger.LogWarning("Failed to cleanup orphaned thumbnail file {FilePath}: {Error}", thumbFullPath, cleanupEx.Message);
            }
            throw; // Re-throw original database exception
        }
    }

    /// <summary>
    /// Deletes a physical file from storage by its relative storage path.
    /// Path resolution via concatenation: MediaRepositoryPath + storagePath.
    /// Logs warnings if file is missing or deletion fails (file becomes orphaned but record is deleted).
    /// </summary>
    private void DeletePhysicalFileByPath(string storagePath)
    {
        if (string.IsNullOrWhiteSpace(storagePath))
        {
            Logger.LogWarning("Storage path is empty, skipping physical file deletion");
            return;
        }

        // Път за търсене: директно конкатенация StorageRoot + StoragePath
        var fullPath = Path.Combine(Option.MediaRepositoryPath, storagePath);

        // A missing file or a failed delete is only logged, so a media delete never fails because
        // of file cleanup.
        if (System.IO.File.Exists(fullPath))
        {
            try
            {
                System.IO.File.Delete(fullPath);
                Logger.LogInformation("Deleted physical file: {FilePath}", fullPath);
            }
            catch (Exception deleteEx)
            {
                Logger.LogWarning("Failed to delete physical file {FilePath}: {Error}. File is now orphaned.",
                    fullPath, deleteEx.Message);
                // Не хвърляме exception - файлът е orphaned, но record-ът е изтрит
            }
        }
        else
        {
            Logger.LogWarning("Physical file not found (may have been deleted already): {FilePath}", fullPath);
        }
    }
    #endregion
}
