using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Helpers.Generators;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Common.Business.Services;

public class DemoDataGenerator : BaseService, IDemoDataGenerator
{
    private const string DemoDataMarker = "[DEMO]";
    private const string DemoSampleImageRelativePath = "Assets/Demo/hires_sample.jpg";
    private const string DemoStorageFolder = "demo";

    private readonly RennoViaDbContext _dbContext;
    private readonly ISyncSessionRepository _syncSessionRepository;
    private readonly ISyncStateRepository _syncStateRepository;
    private readonly IMediaCategoryRepository _mediaCategoryRepository;
    private readonly IMediaRepository _mediaRepository;
    private readonly IMediaService _mediaService;
    private readonly IProductCategoryRepository _productCategoryRepository;
    private readonly IProductRepository _productRepository;
    private readonly IProductTreeRepository _productTreeRepository;
    private readonly IGlobalPropertyRepository _globalPropertyRepository;
    private readonly IProductCategoryPropertyRepository _productCategoryPropertyRepository;
    private readonly IOrderRepository _orderRepository;
    private readonly IOrderItemRepository _orderItemRepository;
    private readonly IPrintingProfileRepository _printingProfileRepository;
    private readonly IPrintJobRepository _printJobRepository;

    private readonly TinyHash _tinyHash;

    public DemoDataGenerator(
        ILogger<DemoDataGenerator> logger,
        IMapper mapper,
        IOption option,
        RennoViaDbContext dbContext,
        ISyncSessionRepository syncSessionRepository,
        ISyncStateRepository syncStateRepository,
        IMediaCategoryRepository mediaCategoryRepository,
        IMediaRepository mediaRepository,
        IMediaService mediaService,
        IProductCategoryRepository productCategoryRepository,
        IProductRepository productRepository,
        IProductTreeRepository productTreeRepository,
        IGlobalPropertyRepository globalPropertyRepository,
        IProductCategoryPropertyRepository productCategoryPropertyRepository,
        IOrderRepository orderRepository,
        IOrderItemRepository orderItemRepository,
        IPrintingProfileRepository printingProfileRepository,
        IPrintJobRepository printJobRepository)
        : base(logger, mapper, option)
    {
        _dbContext = dbContext;
        _syncSessionRepository = syncSessionRepository;
        _syncStateRepository = syncStateRepository;
        _mediaCategoryRepository = mediaCategoryRepository;
        _mediaRepository = mediaRepository;
        _mediaService = mediaService;
        _productCategoryRepository = productCategoryRepository;
        _productRepository = productRepository;
        _productTreeRepository = productTreeRepository;
        _globalPropertyRepository = globalPropertyRepository;
        _productCategoryPropertyRepository = productCategoryPropertyRepository;
        _orderRepository = orderRepository;
        _orderItemRepository = orderItemRepository;
        _printingProfileRepository = printingProfileRepository;
        _printJobRepository = printJobRepository;
        _tinyHash = new TinyHash();
    }

    #region IDemoDataGenerator Implementation

    /// <summary>
    /// Steps run in dependency order. Each step needs ids from the one before it: sync state, then
    /// media, then properties, then categories, then products, then orders. Printing profiles and
    /// print jobs do not use the sync state.
    /// </summary>
    public Result GenerateDemoData(bool clearExisting = true)
    {
        return Operation<Result>(() =>
        {
            Logger.LogInformation("Starting demo data generation (clearExisting={ClearExisting})", clearExisting);

            // With clearExisting false, a second run adds a full second set beside the first.
            // Product codes and order numbers repeat, because they are built from fixed names and
            // indexes.
            if (clearExisting)
            {
                ClearDemoDataInternal();
            }

            var (syncSession, syncStateEntity) = CreateSyncInfrastructure();
            Logger.LogInformation("Created sync infrastructure: SessionId={SessionId}, StateId={StateId}",
                     syncSession.Id, syncStateEntity.Id);

            var mediaCategories = CreateMediaCategories(syncStateEntity.Id);
            Logger.LogInformation("Created {Count} media categories", mediaCategories.Count);

            var mediaFiles = CreateMediaFiles(syncStateEntity.Id, mediaCategories);
            Logger.LogInformation("Created {Count} media files with storage copies", mediaFiles.Count);

            var globalProperties = CreateGlobalProperties(syncStateEntity.Id);
            Logger.LogInformation("Created {Count} global properties", globalProperties.Count);

            var productCategories = CreateProductCategories(syncStateEntity.Id, mediaFiles);
            Logger.LogInformation("Created {Count} product categories", productCategories.Count);

            var categoryProperties = CreateProductCategoryProperties(productCategories, globalProperties);
            Logger.LogInformation("Created {Count} product category properties", categoryProperties);

            var products = CreateProducts(syncStateEntity.Id, productCategories, globalProperties, mediaFiles);
            Logger.LogInformation("Created {Count} products", products.Count);

            var orders = CreateOrders(syncStateEntity.Id, products, mediaFiles);
            Logger.LogInformation("Created {Count} orders", orders.Count);

            var profiles = CreatePrintingProfiles();
            Logger.LogInformation("Created {Count} printing profiles", profiles.Count);

            var printJobs = CreatePrintJobs(profiles, mediaFiles);
            Logger.LogInformation("Created {Count} print jobs", printJobs.Count);

            Logger.LogInformation("Demo data generation completed successfully");
            return new Result();
        }, nameof(GenerateDemoData));
    }

    /// <summary>
    /// Paging(0, 0) is passed wherever a query has to return every row.
    /// </summary>
    private static Paging NoPaging => new Paging(0, 0);

    /// <summary>
    /// The check looks only at product categories, so other demo rows left behind without
    /// categories will not register as demo data.
    /// </summary>
    public bool HasDemoData()
    {
        return _productCategoryRepository.Query(NoPaging)
            .Any(c => c.Description != null && c.Description.Contains(DemoDataMarker));
    }

    public Result ClearDemoData()
    {
        return Operation<Result>(() =>
        {
            ClearDemoDataInternal();
            return new Result();
        }, nameof(ClearDemoData));
    }

    #endregion

    #region Private Methods - Clear

    private void ClearDemoDataInternal()
    {
        Logger.LogInformation("Clearing existing demo data");

        // Stored files are deleted before the rows. A failure here is only logged, so row clean-up
        // still runs when the folder is locked or missing.
        ClearDemoMediaFiles();

        // IgnoreQueryFilters on every query here makes the clean-up also reach rows that global
        // query filters would hide, so a second run does not leave them behind.
        var printJobs = _dbContext.PrintJobs.IgnoreQueryFilters()
            .Where(p => p.Description != null && p.Description.Contains(DemoDataMarker)).ToList();
        // Print jobs and their profiles go before anything else; a print job points at its
        // printing profile through PrintingProfileId.
        _dbContext.PrintJobs.RemoveRange(printJobs);

        var profiles = _dbContext.PrintingProfiles.IgnoreQueryFilters()
            .Where(p => p.Description != null && p.Description.Contains(DemoDataMarker)).ToList();
        _dbContext.PrintingProfiles.RemoveRange(profiles);

        // Order items are found by the marker in Name and removed before the orders that carry
        // them (OrderId). Orders are found by the marker in InvoiceCompany.
        var orderItems = _dbContext.OrderItems.IgnoreQueryFilters()
            .Where(oi => oi.Name.Contains(DemoDataMarker)).ToList();
        _dbContext.OrderItems.RemoveRange(orderItems);

        var orders = _dbContext.Orders.IgnoreQueryFilters()
            .Where(o => o.InvoiceCompany != null && o.InvoiceCompany.Contains(DemoDataMarker)).ToList();
        _dbContext.Orders.RemoveRange(orders);

        // Products match on the marker in Description or on a "demo-" code prefix. Code is the
        // only way to find a demo row whose Description was edited later.
        var products = _dbContext.Products.IgnoreQueryFilters()
            .Where(p => (p.Description != null && p.Description.Contains(DemoDataMarker))
                       || p.Code.StartsWith("demo-")).ToList();
        _dbContext.Products.RemoveRange(products);

        // Only the ids are taken here so the join rows (category properties and tree nodes) can be
        // removed before the categories they point at.
        var demoCategories = _dbContext.ProductCategories.IgnoreQueryFilters()
            .Where(c => (c.Description != null && c.Description.Contains(DemoDataMarker))
                       || c.Code.StartsWith("demo-")).Select(c => c.Id).ToList();

        var categoryProperties = _dbContext.ProductCategoryProperties.IgnoreQueryFilters()
            .Where(p => demoCategories.Contains(p.ProductCategoryId)).ToList();
        _dbContext.ProductCategoryProperties.RemoveRange(categoryProperties);

        // Tree nodes link to their parents through ParentProductTreeId. All demo nodes go in one
        // RemoveRange and are written by the single SaveChanges below.
        var categoryTrees = _dbContext.ProductTrees.IgnoreQueryFilters()
            .Where(t => demoCategories.Contains(t.ProductCategoryId)).ToList();
        _dbContext.ProductTrees.RemoveRange(categoryTrees);

        var productCategories = _dbContext.ProductCategories.IgnoreQueryFilters()
            .Where(c => (c.Description != null && c.Description.Contains(DemoDataMarker))
                       || c.Code.StartsWith("demo-")).ToList();
        _dbContext.ProductCategories.RemoveRange(productCategories);

        // Global properties come after category properties, which reference them through
        // GlobalPropertyId. Only the root groups carry the marker, but every sub-property has a
        // "demo-" code, so the code check catches the children.
        var globalProperties = _dbContext.GlobalProperties.IgnoreQueryFilters()
            .Where(p => (p.Description != null && p.Description.Contains(DemoDataMarker))
                       || p.Code.StartsWith("demo-")).ToList();
        _dbContext.GlobalProperties.RemoveRange(globalProperties);

        // Media rows are matched by the marker in Name only; thumbnails are found because
        // CreateMediaFiles renames them with the marker too.
        var mediaFiles = _dbContext.Medias.IgnoreQueryFilters()
            .Where(m => m.Name.Contains(DemoDataMarker)).ToList();
        _dbContext.Medias.RemoveRange(mediaFiles);

        var mediaCategories = _dbContext.MediaCategories.IgnoreQueryFilters()
            .Where(mc => mc.Name.Contains(DemoDataMarker) || mc.Code.StartsWith("demo-")).ToList();
        _dbContext.MediaCategories.RemoveRange(mediaCategories);

        // The sync session is found through its sync states as well as its own marker. States are
        // removed before sessions because a state holds SessionId.
        var syncStates = _dbContext.SyncStates.IgnoreQueryFilters()
            .Where(s => s.ErrorMessage != null && s.ErrorMessage.Contains(DemoDataMarker)).ToList();
        var sessionIds = syncStates.Select(s => s.SessionId).Distinct().ToList();
        _dbContext.SyncStates.RemoveRange(syncStates);

        var syncSessions = _dbContext.SyncSessions.IgnoreQueryFilters()
            .Where(s => sessionIds.Contains(s.Id) || (s.ErrorMessage != null && s.ErrorMessage.Contains(DemoDataMarker))).ToList();
        _dbContext.SyncSessions.RemoveRange(syncSessions);

        // Nothing is written until this single SaveChanges, so the removals above reach the
        // database together.
        _dbContext.SaveChanges();
        Logger.LogInformation("Demo data cleared successfully");
    }

    private void ClearDemoMediaFiles()
    {
        try
        {
            // This only removes the placeholder folder under the media repository path. Files
            // copied through IMediaService are stored wherever that service puts them.
            var demoFolder = Path.Combine(Option.MediaRepositoryPath, DemoStorageFolder);
            if (Directory.Exists(demoFolder))
            {
                Directory.Delete(demoFolder, true);
                Logger.LogInformation("Deleted demo media folder: {Path}", demoFolder);
            }
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Failed to delete demo media files");
        }
    }

    #endregion

    #region Private Methods - Create

    /// <summary>
    /// Every demo row points at this sync state through SyncStateId. The ErrorMessage field only
    /// carries the marker, so the clean-up can find the session and state; neither one records an
    /// error.
    /// </summary>
    private (ISyncSession, ISyncState) CreateSyncInfrastructure()
    {
        var syncSession = _syncSessionRepository.New();
        syncSession.Status = SyncStatus.Succeeded;
        syncSession.SyncType = SyncType.Full;
        syncSession.SyncDirection = SyncDirection.Incoming;
        syncSession.ErrorMessage = $"{DemoDataMarker} Demo sync session";
        // The session is saved first so that its Id exists before the state takes it as SessionId.
        _syncSessionRepository.Update(syncSession);

        var syncStateEntity = _syncStateRepository.New();
        syncStateEntity.SessionId = syncSession.Id;
        syncStateEntity.Status = SyncStatus.Succeeded;
        syncStateEntity.ErrorMessage = $"{DemoDataMarker} Demo sync state";
        _syncStateRepository.Update(syncStateEntity);

        return (syncSession, syncStateEntity);
    }

    /// <summary>
    /// Parents are created before their children because each child needs the parent's Id. The
    /// result has 17 categories, and the list is flat, ordered parent-first.
    /// </summary>
    private List<IMediaCategory> CreateMediaCategories(long syncStateId)
    {
        var categories = new List<IMediaCategory>();

        // Root categories
        var productImages = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Product Images", "demo-product-images", null);
        var thumbnails = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Thumbnails", "demo-thumbnails", null);
        var rawFiles = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Raw Files", "demo-raw-files", null);
        categories.AddRange([productImages, thumbnails, rawFiles]);

        // Product Image sub-categories
        var wallArt = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Wall Art", "demo-wall-art-images", productImages.Id);
        var paperPrints = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Paper Prints", "demo-paper-print-images", productImages.Id);
        var photoBooks = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Photo Books", "demo-photo-book-images", productImages.Id);
        categories.AddRange([wallArt, paperPrints, photoBooks]);

        // Wall Art sub-categories
        var canvasPrints = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Canvas Prints", "demo-canvas-images", wallArt.Id);
        var metalPrints = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Metal Prints", "demo-metal-images", wallArt.Id);
        var acrylicPrints = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Acrylic Prints", "demo-acrylic-images", wallArt.Id);
        categories.AddRange([canvasPrints, metalPrints, acrylicPrints]);

        // Canvas sub-categories
        var canvasLandscape = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Landscape", "demo-canvas-landscape", canvasPrints.Id);
        var canvasPortrait = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Portrait", "demo-canvas-portrait", canvasPrints.Id);
        var canvasSquare = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Square", "demo-canvas-square", canvasPrints.Id);
        categories.AddRange([canvasLandscape, canvasPortrait, canvasSquare]);

        // Paper Print sub-categories
        var posterPrints = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Posters", "demo-poster-images", paperPrints.Id);
        var photoPrints = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Photo Prints", "demo-photo-print-images", paperPrints.Id);
        categories.AddRange([posterPrints, photoPrints]);

        // Thumbnail sub-categories
        var thumbSmall = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Small Thumbnails", "demo-thumb-small", thumbnails.Id);
        var thumbMedium = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Medium Thumbnails", "demo-thumb-medium", thumbnails.Id);
        var thumbLarge = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Large Thumbnails", "demo-thumb-large", thumbnails.Id);
        categories.AddRange([thumbSmall, thumbMedium, thumbLarge]);

        // Raw Files sub-categories
        var rawHighres = CreateMediaCategory(syncStateId, $"{DemoDataMarker} High Resolution", "demo-raw-highres", rawFiles.Id);
        var rawSource = CreateMediaCategory(syncStateId, $"{DemoDataMarker} Source Files", "demo-raw-source", rawFiles.Id);
        categories.AddRange([rawHighres, rawSource]);

        return categories;
    }

    private IMediaCategory CreateMediaCategory(long syncStateId, string name, string code, long? parentId)
    {
        var category = _mediaCategoryRepository.New();
        category.Name = name;
        category.Code = code;
        category.ParentMediaCategoryId = parentId;
        category.SyncStateId = syncStateId;
        _mediaCategoryRepository.Update(category);
        return category;
    }

    private List<IMedia> CreateMediaFiles(long syncStateId, List<IMediaCategory> categories)
    {
        var mediaFiles = new List<IMedia>();
        // Only the root "Product Images" category gets media. It is null if that code is ever
        // renamed, and then media have no category.
        var productImagesCategory = categories.FirstOrDefault(c => c.Code == "demo-product-images");

        // Path to demo sample image
        var demoImagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DemoSampleImageRelativePath.Replace('/', Path.DirectorySeparatorChar));
        if (!File.Exists(demoImagePath))
        {
            Logger.LogWarning("Demo sample image not found at {Path}. Falling back to placeholder media.", demoImagePath);
            return CreatePlaceholderMediaFiles(syncStateId, categories);
        }

        // Create demo media files by copying actual image to storage
        var demoFiles = new[]
        {
            "Sunset Beach", "Mountain View", "City Skyline", "Forest Path",
            "Ocean Waves", "Desert Dunes", "Northern Lights", "Waterfall",
            "Flower Garden", "Abstract Art", "Portrait Classic", "Landscape Nature"
        };

        foreach (var fileName in demoFiles)
        {
            try
            {
                // A new stream is opened for each file because the media service consumes the
                // stream it is given.
                using var demoFileStream = new FileStream(demoImagePath, FileMode.Open, FileAccess.Read);
                var mediaName = $"{DemoDataMarker} {fileName}.jpg";
                
                // Create media record - copies file to storage
                var mediaDtoResult = _mediaService.Create(mediaName, demoFileStream, false);
                
                if (mediaDtoResult.IsSuccess && mediaDtoResult.Value != null)
                {
                    // Get the full entity and update category
                    var media = _mediaRepository.Get(mediaDtoResult.Value.Id);
                    if (media != null)
                    {
                        media.Name = $"{DemoDataMarker} {fileName}";
                        media.MediaCategoryId = productImagesCategory?.Id;
                        media.SyncStateId = syncStateId;
                        media.IsRaw = false;
                        _mediaRepository.Update(media);
                        mediaFiles.Add(media);

                        // Mark the derived thumbnails of this media as demo data
                        var derivedMedias = _mediaRepository.GetDerived(media.Id, NoPaging).ToList();
                        foreach (var thumb in derivedMedias)
                        {
                            thumb.Name = $"{DemoDataMarker} {fileName} Thumb";
                            thumb.SyncStateId = syncStateId;
                            _mediaRepository.Update(thumb);
                            mediaFiles.Add(thumb);
                        }

                        Logger.LogDebug("Created demo media with thumbnail: {Name}", fileName);
                    }
                }
                else
                {
                    Logger.LogWarning("Failed to create demo media {Name}: {Errors}", 
                        fileName, string.Join(", ", mediaDtoResult.Errors.Select(e => e.Message)));
                }
            }
            catch (Exception ex)
            {
                // A failing file is logged and skipped, so the returned list can be shorter than
                // 12, or empty. Products and orders then skip themselves when the list is empty.
                Logger.LogWarning(ex, "Failed to create demo media file: {Name}", fileName);
            }
        }

        return mediaFiles;
    }

    /// <summary>
    /// The fallback writes rows only; no file exists at StoragePath. It gives 8 mains and 8
    /// thumbnails.
    /// </summary>
    private List<IMedia> CreatePlaceholderMediaFiles(long syncStateId, List<IMediaCategory> categories)
    {
        var mediaFiles = new List<IMedia>();

        // Fallback placeholder creation (no actual files)
        var productImagesCategory = categories.FirstOrDefault(c => c.Code == "demo-product-images");
        var thumbnailsCategory = categories.FirstOrDefault(c => c.Code == "demo-thumbnails");

        var demoFiles = new[]
        {
            "Sunset Beach", "Mountain View", "City Skyline", "Forest Path",
            "Ocean Waves", "Desert Dunes", "Northern Lights", "Waterfall"
        };

        foreach (var fileName in demoFiles)
        {
            // The placeholder mains are marked IsRaw, and CreateProducts and CreatePrintJobs skip
            // raw media. So in fallback mode no products, orders or print jobs get images;
            // products return an empty list.
            var mainImage = CreateMediaPlaceholder(syncStateId, $"{DemoDataMarker} {fileName}", 
                productImagesCategory?.Id, isRaw: true, width: 3000, height: 2000);
            mediaFiles.Add(mainImage);

            var thumb = CreateMediaPlaceholder(syncStateId, $"{DemoDataMarker} {fileName} Thumb",
                thumbnailsCategory?.Id, isRaw: false, width: 300, height: 200, 
                sourceMediaId: mainImage.Id);
            mediaFiles.Add(thumb);
        }

        return mediaFiles;
    }

    private IMedia CreateMediaPlaceholder(long syncStateId, string name, long? categoryId, bool isRaw, 
        int width, int height, long? sourceMediaId = null)
    {
        var fileId = _tinyHash.NewId();
        var extension = isRaw ? "raw" : "jpg";
        var fileName = $"demo_{fileId}.{extension}";
        // Placeholder paths sit under the "demo" folder, which ClearDemoMediaFiles deletes as a
        // whole.
        var storagePath = $"{DemoStorageFolder}/{(isRaw ? "raw" : "images")}/{fileName}";

        var media = _mediaRepository.New();
        media.Name = name;
        media.FileName = fileName;
        // Sizes are fixed display values: 50,000,000 bytes for raw and 2,000,000 for jpg.
        media.FileSize = isRaw ? 50000000 : 2000000;
        media.Width = width;
        media.Height = height;
        media.ColorDepth = 24;
        media.DpiW = 300;
        media.DpiH = 300;
        media.IsRaw = isRaw;
        media.IsWatermarked = false;
        media.StoragePath = storagePath;
        media.MediaCategoryId = categoryId;
        media.SourceMediaId = sourceMediaId;
        media.SyncStateId = syncStateId;
        _mediaRepository.Update(media);
        return media;
    }

    private List<IGlobalProperty> CreateGlobalProperties(long syncStateId)
    {
        var properties = new List<IGlobalProperty>();

        // Root properties
        var materials = CreateGlobalProperty(syncStateId, $"{DemoDataMarker} Materials", "demo-materials", null);
        var sizes = CreateGlobalProperty(syncStateId, $"{DemoDataMarker} Sizes", "demo-sizes", null);
        var finishes = CreateGlobalProperty(syncStateId, $"{DemoDataMarker} Finishes", "demo-finishes", null);
        properties.AddRange([materials, sizes, finishes]);

        // Materials sub-properties
        var canvas = CreateGlobalProperty(syncStateId, "Canvas", "demo-canvas", materials.Id);
        var photoPaper = CreateGlobalProperty(syncStateId, "Photo Paper", "demo-photo-paper", materials.Id);
        var metalPrint = CreateGlobalProperty(syncStateId, "Metal Print", "demo-metal-print", materials.Id);
        var acrylic = CreateGlobalProperty(syncStateId, "Acrylic", "demo-acrylic", materials.Id);
        properties.AddRange([canvas, photoPaper, metalPrint, acrylic]);

        // Sizes sub-properties
        var small = CreateGlobalProperty(syncStateId, "Small (20x30cm)", "demo-small", sizes.Id);
        var medium = CreateGlobalProperty(syncStateId, "Medium (40x60cm)", "demo-medium", sizes.Id);
        var large = CreateGlobalProperty(syncStateId, "Large (60x90cm)", "demo-large", sizes.Id);
        var xlarge = CreateGlobalProperty(syncStateId, "X-Large (80x120cm)", "demo-xlarge", sizes.Id);
        properties.AddRange([small, medium, large, xlarge]);

        // Finishes sub-properties
        var matte = CreateGlobalProperty(syncStateId, "Matte", "demo-matte", finishes.Id);
        var glossy = CreateGlobalProperty(syncStateId, "Glossy", "demo-glossy", finishes.Id);
        var satin = CreateGlobalProperty(syncStateId, "Satin", "demo-satin", finishes.Id);
        properties.AddRange([matte, glossy, satin]);

        return properties;
    }

    private IGlobalProperty CreateGlobalProperty(long syncStateId, string name, string code, long? parentId)
    {
        var property = _globalPropertyRepository.New();
        property.Name = name;
        property.Code = code;
        // Only the root groups carry the marker in Description. Child names have no marker and are
        // found by their "demo-" code.
        property.Description = parentId == null ? $"{DemoDataMarker} Demo property group" : null;
        property.ParentPropertyId = parentId;
        property.SyncStateId = syncStateId;
        _globalPropertyRepository.Update(property);
        return property;
    }

    private List<IProductCategory> CreateProductCategories(long syncStateId, List<IMedia> mediaFiles)
    {
        var categories = new List<IProductCategory>();

        // Use thumbnails from mediaFiles for category images
        var thumbs = mediaFiles.Where(m => m.Name.Contains("Thumb")).ToList();

        // Root categories
        var wallArt = CreateProductCategory(syncStateId, $"{DemoDataMarker} Wall Art", "demo-wall-art", thumbs.ElementAtOrDefault(0)?.Id, "WA-", "-2024");
        var paperPrints = CreateProductCategory(syncStateId, $"{DemoDataMarker} Paper Prints", "demo-paper-prints", thumbs.ElementAtOrDefault(1)?.Id, "PP-", "-2024");
        var photoBooks = CreateProductCategory(syncStateId, $"{DemoDataMarker} Photo Books", "demo-photo-books", thumbs.ElementAtOrDefault(2)?.Id, "PBK-", "-2024");
        categories.AddRange([wallArt, paperPrints, photoBooks]);

        // Each category gets a tree node. A child node points at its parent's tree node, not at
        // the parent's category.
        var wallArtTree = CreateProductTree(wallArt.Id, null);
        var paperPrintsTree = CreateProductTree(paperPrints.Id, null);
        var photoBooksTree = CreateProductTree(photoBooks.Id, null);

        // Wall Art sub-categories
        var canvasPrints = CreateProductCategory(syncStateId, $"{DemoDataMarker} Canvas Prints", "demo-canvas-prints", thumbs.ElementAtOrDefault(3)?.Id, "CNV-", "-2024");
        var metalPrints = CreateProductCategory(syncStateId, $"{DemoDataMarker} Metal Prints", "demo-metal-prints", thumbs.ElementAtOrDefault(4)?.Id, "MTL-", "-2024");
        var acrylicPrints = CreateProductCategory(syncStateId, $"{DemoDataMarker} Acrylic Prints", "demo-acrylic-prints", thumbs.ElementAtOrDefault(5)?.Id, "ACR-", "-2024");
        categories.AddRange([canvasPrints, metalPrints, acrylicPrints]);

        var canvasTree = CreateProductTree(canvasPrints.Id, wallArtTree.Id);
        var metalTree = CreateProductTree(metalPrints.Id, wallArtTree.Id);
        CreateProductTree(acrylicPrints.Id, wallArtTree.Id);

        var standardCanvas = CreateProductCategory(syncStateId, $"{DemoDataMarker} Standard Canvas", "demo-canvas-standard", thumbs.ElementAtOrDefault(6)?.Id, "CNV-STD-", "-2024");
        var premiumCanvas = CreateProductCategory(syncStateId, $"{DemoDataMarker} Premium Canvas", "demo-canvas-premium", thumbs.ElementAtOrDefault(7)?.Id, "CNV-PRE-", "-2024");
        var galleryCanvas = CreateProductCategory(syncStateId, $"{DemoDataMarker} Gallery Wrap", "demo-canvas-gallery", thumbs.ElementAtOrDefault(8)?.Id, "CNV-GAL-", "-2024");
        categories.AddRange([standardCanvas, premiumCanvas, galleryCanvas]);

        CreateProductTree(standardCanvas.Id, canvasTree.Id);
        CreateProductTree(premiumCanvas.Id, canvasTree.Id);
        CreateProductTree(galleryCanvas.Id, canvasTree.Id);

        var glossyMetal = CreateProductCategory(syncStateId, $"{DemoDataMarker} Glossy Metal", "demo-metal-glossy", thumbs.ElementAtOrDefault(9)?.Id, "MTL-GLS-", "-2024");
        var matteMetal = CreateProductCategory(syncStateId, $"{DemoDataMarker} Matte Metal", "demo-metal-matte", thumbs.ElementAtOrDefault(10)?.Id, "MTL-MAT-", "-2024");
        categories.AddRange([glossyMetal, matteMetal]);

        CreateProductTree(glossyMetal.Id, metalTree.Id);
        CreateProductTree(matteMetal.Id, metalTree.Id);

        // Paper Prints sub-categories
        var posterPrints = CreateProductCategory(syncStateId, $"{DemoDataMarker} Poster Prints", "demo-poster-prints", thumbs.ElementAtOrDefault(0)?.Id, "PST-", "-2024");
        var photoPrints = CreateProductCategory(syncStateId, $"{DemoDataMarker} Photo Prints", "demo-photo-prints", thumbs.ElementAtOrDefault(1)?.Id, "PHT-", "-2024");
        var fineArtPrints = CreateProductCategory(syncStateId, $"{DemoDataMarker} Fine Art Prints", "demo-fine-art-prints", thumbs.ElementAtOrDefault(2)?.Id, "FAP-", "-2024");
        categories.AddRange([posterPrints, photoPrints, fineArtPrints]);

        var posterTree = CreateProductTree(posterPrints.Id, paperPrintsTree.Id);
        CreateProductTree(photoPrints.Id, paperPrintsTree.Id);
        CreateProductTree(fineArtPrints.Id, paperPrintsTree.Id);

        var standardPoster = CreateProductCategory(syncStateId, $"{DemoDataMarker} Standard Posters", "demo-poster-standard", thumbs.ElementAtOrDefault(3)?.Id, "PST-STD-", "-2024");
        var premiumPoster = CreateProductCategory(syncStateId, $"{DemoDataMarker} Premium Posters", "demo-poster-premium", thumbs.ElementAtOrDefault(4)?.Id, "PST-PRE-", "-2024");
        categories.AddRange([standardPoster, premiumPoster]);

        CreateProductTree(standardPoster.Id, posterTree.Id);
        CreateProductTree(premiumPoster.Id, posterTree.Id);

        // Photo Books sub-categories
        var hardcover = CreateProductCategory(syncStateId, $"{DemoDataMarker} Hardcover Books", "demo-book-hardcover", thumbs.ElementAtOrDefault(5)?.Id, "PBK-HC-", "-2024");
        var softcover = CreateProductCategory(syncStateId, $"{DemoDataMarker} Softcover Books", "demo-book-softcover", thumbs.ElementAtOrDefault(6)?.Id, "PBK-SC-", "-2024");
        var layFlat = CreateProductCategory(syncStateId, $"{DemoDataMarker} Lay Flat Books", "demo-book-layflat", thumbs.ElementAtOrDefault(7)?.Id, "PBK-LF-", "-2024");
        categories.AddRange([hardcover, softcover, layFlat]);

        CreateProductTree(hardcover.Id, photoBooksTree.Id);
        CreateProductTree(softcover.Id, photoBooksTree.Id);
        CreateProductTree(layFlat.Id, photoBooksTree.Id);

        return categories;
    }

    private IProductCategory CreateProductCategory(long syncStateId, string name, string code, 
        long? thumbMediaId, string skuPrefix, string skuPostfix)
    {
        var category = _productCategoryRepository.New();
        category.Name = name;
        category.Code = code;
        category.ThumbMediaId = thumbMediaId;
        category.SKUPrefix = skuPrefix;
        category.SKUPostfix = skuPostfix;
        // The marker is stripped for the short description. For example, "[DEMO] Wall Art" becomes
        // "Demo Wall Art category".
        category.ShortDescription = $"Demo {name.Replace(DemoDataMarker, "").Trim()} category";
        category.Description = $"{DemoDataMarker} This is a demo category for demonstration purposes.";
        category.ProtectionLevel = ProtectionLevel.Normal;
        category.VisualStyle = VisualStyle.Loadable;
        category.SyncStateId = syncStateId;
        _productCategoryRepository.Update(category);
        return category;
    }

    private IProductTree CreateProductTree(long categoryId, long? parentTreeId)
    {
        var tree = _productTreeRepository.New();
        tree.ProductCategoryId = categoryId;
        tree.ParentProductTreeId = parentTreeId;
        _productTreeRepository.Update(tree);
        return tree;
    }

    /// <summary>
    /// Returns the number of rows created, not the rows themselves.
    /// </summary>
    private int CreateProductCategoryProperties(List<IProductCategory> categories, List<IGlobalProperty> properties)
    {
        var count = 0;
        // Only child properties are priced; the three root groups are never attached to a
        // category.
        var subProperties = properties.Where(p => p.ParentPropertyId != null).ToList();

        // Base prices per property code
        var basePrices = new Dictionary<string, decimal>
        {
            { "demo-canvas", 45m },
            { "demo-photo-paper", 25m },
            { "demo-metal-print", 85m },
            { "demo-acrylic", 95m },
            { "demo-small", 0m },
            { "demo-medium", 20m },
            { "demo-large", 45m },
            { "demo-xlarge", 80m },
            { "demo-matte", 0m },
            { "demo-glossy", 5m },
            { "demo-satin", 3m }
        };

        foreach (var category in categories)
        {
            // By default all sub-properties apply to the category
            var applicableProperties = subProperties;

            // For canvas categories, use sizes and matte or satin finishes
            if (category.Code.Contains("canvas"))
            {
                applicableProperties = subProperties.Where(p => 
                    p.Code.StartsWith("demo-") && 
                    (p.Code.Contains("small") || p.Code.Contains("medium") || p.Code.Contains("large") || p.Code.Contains("xlarge") ||
                     p.Code.Contains("matte") || p.Code.Contains("satin"))).ToList();
            }
            else if (category.Code.Contains("metal") || category.Code.Contains("acrylic"))
            {
                applicableProperties = subProperties.Where(p => 
                    p.Code.StartsWith("demo-") && 
                    (p.Code.Contains("medium") || p.Code.Contains("large") || p.Code.Contains("xlarge") ||
                     p.Code.Contains("glossy") || p.Code.Contains("satin"))).ToList();
            }

            foreach (var property in applicableProperties)
            {
                // Codes not in the table fall back to 10. The multiplier is checked metal first,
                // so "demo-metal-glossy" gets 1.5. For example, large on canvas costs 45 × 1.2 =
                // 54.0.
                var basePrice = basePrices.GetValueOrDefault(property.Code, 10m);
                var categoryMultiplier = category.Code.Contains("metal") ? 1.5m : 
                                        category.Code.Contains("acrylic") ? 1.7m :
                                        category.Code.Contains("canvas") ? 1.2m : 1.0m;
                
                var categoryProperty = _productCategoryPropertyRepository.New();
                categoryProperty.GlobalPropertyId = property.Id;
                categoryProperty.ProductCategoryId = category.Id;
                categoryProperty.Price = basePrice * categoryMultiplier;
                _productCategoryPropertyRepository.Update(categoryProperty);
                count++;
            }
        }

        return count;
    }

    private List<IProduct> CreateProducts(long syncStateId, List<IProductCategory> categories, 
        List<IGlobalProperty> properties, List<IMedia> mediaFiles)
    {
        var products = new List<IProduct>();
        // In the main path, main images come from the service with IsRaw false. Anything named
        // with "Thumb" is excluded.
        var mainImages = mediaFiles.Where(m => !m.Name.Contains("Thumb") && !m.IsRaw).ToList();
        var thumbnails = mediaFiles.Where(m => m.Name.Contains("Thumb")).ToList();
        // The substring test makes this the four size properties, plus the "Sizes" root only if
        // its code contained one of these words, which "demo-sizes" does not.
        var sizeProperties = properties.Where(p => p.Code.Contains("small") || p.Code.Contains("medium") || 
                                                   p.Code.Contains("large") || p.Code.Contains("xlarge")).ToList();

        if (mainImages.Count == 0 || thumbnails.Count == 0 || sizeProperties.Count == 0)
        {
            Logger.LogWarning("Cannot create products: mainImages={MainImages}, thumbnails={Thumbnails}, sizeProperties={SizeProperties}",
                mainImages.Count, thumbnails.Count, sizeProperties.Count);
            return products;
        }

        var imageIndex = 0;

        // Create products for each category
        foreach (var category in categories)
        {
            // Create 5 products per category with different images and sizes
            var productsPerCategory = Math.Min(5, mainImages.Count);

            for (int i = 0; i < productsPerCategory; i++)
            {
                // imageIndex moves on by 5 per category, so images rotate across categories. For
                // example, with 12 images the 3rd category starts at index 10 and wraps to 0, 1,
                // 2.
                var mainImageIndex = (imageIndex + i) % mainImages.Count;
                var mainImage = mainImages[mainImageIndex];
                // The lookup prefers the thumbnail derived from this image and falls back to one
                // by index only when none is linked.
                var thumb = thumbnails.FirstOrDefault(t => t.SourceMediaId == mainImage.Id) ?? thumbnails[mainImageIndex % thumbnails.Count];
                
                var baseName = mainImage.Name.Replace(DemoDataMarker, "").Trim();
                var categoryName = category.Name.Replace(DemoDataMarker, "").Trim();
                // Sizes cycle by product index, so product 4 of each category reuses the first
                // size.
                var sizeProp = sizeProperties[i % sizeProperties.Count];
                
                var product = CreateProduct(
                    syncStateId, 
                    category.Id, 
                    thumb.Id, 
                    mainImage.Id, 
                    sizeProp.Id,
                    $"{DemoDataMarker} {baseName} - {categoryName}", 
                    $"demo-{baseName.ToLower().Replace(" ", "-")}-{categoryName.ToLower().Replace(" ", "-")}-{i}",
                    $"{category.SKUPrefix}{_tinyHash.NewId()}{category.SKUPostfix}",
                    GetProductPrice(category, sizeProp)
                );
                products.Add(product);
            }
            imageIndex += productsPerCategory;
        }

        return products;
    }

    /// <summary>
    /// The lookup uses the category-property rows just created. When the size is not attached to
    /// the category, the fallback prices below apply.
    /// </summary>
    private decimal GetProductPrice(IProductCategory category, IGlobalProperty property)
    {
        // Try to get price from ProductCategoryProperty
        var categoryProp = _productCategoryPropertyRepository.Get(property.Id, category.Id);
        if (categoryProp != null)
        {
            return categoryProp.Price;
        }

        // Default pricing based on category type
        if (category.Code.Contains("canvas"))
            return 79.99m;
        if (category.Code.Contains("metal"))
            return 149.99m;
        if (category.Code.Contains("acrylic"))
            return 179.99m;
        if (category.Code.Contains("poster"))
            return 29.99m;
        if (category.Code.Contains("photo-books"))
            return 49.99m;

        return 59.99m;
    }

    private IProduct CreateProduct(long syncStateId, long categoryId, long thumbMediaId, long? rawMediaId,
        long originPropertyId, string name, string code, string sku, decimal price)
    {
        var product = _productRepository.New();
        product.Name = name;
        product.Code = code;
        product.SKU = sku;
        product.Price = price;
        product.ProductCategoryId = categoryId;
        product.ThumbMediaId = thumbMediaId;
        product.RawMediaId = rawMediaId;
        product.OriginPropertyId = originPropertyId;
        product.ShortDescription = $"Demo product - {name.Replace(DemoDataMarker, "").Trim()}";
        product.Description = $"{DemoDataMarker} This is a demonstration product for testing purposes.";
        product.SyncStateId = syncStateId;
        _productRepository.Update(product);
        return product;
    }

    private List<IOrder> CreateOrders(long syncStateId, List<IProduct> products, List<IMedia> mediaFiles)
    {
        var orders = new List<IOrder>();
        var thumbnails = mediaFiles.Where(m => m.Name.Contains("Thumb")).ToList();

        if (products.Count == 0 || thumbnails.Count == 0)
        {
            return orders;
        }

        // Five fixed customers mean five orders per run.
        var customers = new[]
        {
            ("John", "Doe", "john.doe@example.com", "123 Main St", "New York", "NY", "10001"),
            ("Jane", "Smith", "jane.smith@example.com", "456 Oak Ave", "Los Angeles", "CA", "90001"),
            ("Bob", "Johnson", "bob.j@example.com", "789 Pine Rd", "Chicago", "IL", "60601"),
            ("Alice", "Williams", "alice.w@example.com", "321 Elm St", "Houston", "TX", "77001"),
            ("Charlie", "Brown", "charlie.b@example.com", "654 Maple Dr", "Phoenix", "AZ", "85001")
        };

        var statuses = new[] { OrderStatus.Draft, OrderStatus.Processing, OrderStatus.Ordered, OrderStatus.Printed, OrderStatus.Shipped };

        for (int i = 0; i < customers.Length; i++)
        {
            var customer = customers[i];
            var status = statuses[i % statuses.Length];
            var order = CreateOrder(syncStateId, customer, status, i + 1);
            orders.Add(order);

            // Add 1-3 items to each order using different products
            var itemCount = (i % 3) + 1;
            decimal orderTotal = 0;

            for (int j = 0; j < itemCount; j++)
            {
                var productIndex = (i * 3 + j) % products.Count;
                var product = products[productIndex];
                var thumb = thumbnails.FirstOrDefault(t => t.Id == product.ThumbMediaId) ?? thumbnails[productIndex % thumbnails.Count];
                
                var orderItem = CreateOrderItem(syncStateId, order.Id, product, thumb.Id);
                orderTotal += orderItem.Price;
            }

            // Update order totals
            order.PriceTotal = orderTotal * 1.2m; // Including 20% VAT
            order.PriceVAT = orderTotal * 0.2m;
            _orderRepository.Update(order);
        }

        return orders;
    }

    private IOrder CreateOrder(long syncStateId, (string, string, string, string, string, string, string) customer, 
        OrderStatus status, int orderNum)
    {
        var order = _orderRepository.New();
        // D6 pads the number, giving "DEMO-000003". The number comes from the loop, so it repeats
        // across runs.
        order.OrderNumber = $"DEMO-{orderNum:D6}";
        order.Status = status;
        order.PriceTotal = 0;
        order.PriceVAT = 0;
        order.VATValue = 20;
        // For order n, the order is paid on day −n−1, printed on day −n, and delivered on day
        // −n+7, all relative to the time of the run.
        order.DateInPrint = DateTime.Now.AddDays(-orderNum);
        order.DateDelivery = DateTime.Now.AddDays(-orderNum + 7);
        order.DateOfPay = DateTime.Now.AddDays(-orderNum - 1);
        order.InvoiceFName = customer.Item1;
        order.InvoiceLName = customer.Item2;
        order.InvoiceEmail = customer.Item3;
        order.InvoiceStreetMain = customer.Item4;
        order.InvoiceCity = customer.Item5;
        order.InvoiceState = customer.Item6;
        order.InvoiceZIP = customer.Item7;
        // InvoiceCompany carries the marker because the clean-up finds orders only by this field.
        order.InvoiceCompany = $"{DemoDataMarker} Demo Company";
        order.InvoicePayType = "Credit Card";
        order.InvoiceIDTransaction = "TXN-" + _tinyHash.NewId();
        order.DeliveryFName = customer.Item1;
        order.DeliveryLName = customer.Item2;
        order.DeliveryStreetMain = customer.Item4;
        order.DeliveryCity = customer.Item5;
        order.DeliveryState = customer.Item6;
        order.DeliveryZIP = customer.Item7;
        order.DeliveryNote = "Please leave at the front door.";
        order.SyncStateId = syncStateId;
        _orderRepository.Update(order);
        return order;
    }

    private IOrderItem CreateOrderItem(long syncStateId, long orderId, IProduct product, long thumbMediaId)
    {
        var orderItem = _orderItemRepository.New();
        orderItem.OrderId = orderId;
        orderItem.ProductId = product.Id;
        orderItem.ProductCategoryId = product.ProductCategoryId;
        orderItem.OriginPropertyId = product.OriginPropertyId;
        orderItem.ThumbMediaId = thumbMediaId;
        orderItem.RawMediaId = product.RawMediaId;
        // Order items are found by the marker in Name, so it is added back even though the product
        // name already carries it.
        orderItem.Name = $"{DemoDataMarker} {product.Name.Replace(DemoDataMarker, "").Trim()}";
        orderItem.Code = product.Code;
        orderItem.SKU = product.SKU;
        orderItem.Price = product.Price;
        orderItem.SyncStateId = syncStateId;
        _orderItemRepository.Update(orderItem);
        return orderItem;
    }

    private List<IPrintingProfile> CreatePrintingProfiles()
    {
        var profiles = new List<IPrintingProfile>();

        // Profiles have no SyncStateId and are found for clean-up only by the marker in
        // Description.
        var profile1 = CreatePrintingProfile($"Demo Standard A4", "A4", "Matte", ColorMode.FullColor, PrintQuality.Standard, 300);
        var profile2 = CreatePrintingProfile($"Demo High Quality A3", "A3", "Glossy", ColorMode.FullColor, PrintQuality.High, 600);
        var profile3 = CreatePrintingProfile($"Demo Draft B&W", "A4", "Plain", ColorMode.BlackAndWhite, PrintQuality.Draft, 150);
        var profile4 = CreatePrintingProfile($"Demo Large Format", "A2", "Canvas", ColorMode.FullColor, PrintQuality.High, 1200);

        profiles.AddRange([profile1, profile2, profile3, profile4]);
        return profiles;
    }

    private IPrintingProfile CreatePrintingProfile(string name, string paperSize, string paperType,
        ColorMode colorMode, PrintQuality quality, int dpi)
    {
        var profile = _printingProfileRepository.New();
        profile.Name = name;
        profile.Description = $"{DemoDataMarker} Demo printing profile";
        profile.PaperSize = paperSize;
        profile.PaperType = paperType;
        profile.ColorMode = colorMode;
        profile.Quality = quality;
        profile.DPI = dpi;
        _printingProfileRepository.Update(profile);
        return profile;
    }

    private List<IPrintJob> CreatePrintJobs(List<IPrintingProfile> profiles, List<IMedia> mediaFiles)
    {
        var printJobs = new List<IPrintJob>();
        // The list of main images is built but not used by the jobs below.
        var mainImages = mediaFiles.Where(m => !m.IsRaw && !m.Name.Contains("Thumb")).Take(10).ToList();

        var jobNames = new[] { "Demo Print Job 1", "Demo Print Job 2", "Demo Print Job 3" };
        var statuses = new[] { PrintJobStatus.Completed, PrintJobStatus.Waiting, PrintJobStatus.Printing };

        // Exactly three jobs are made. With four profiles, i % Count picks the first three.
        for (int i = 0; i < 3; i++)
        {
            var profile = profiles[i % profiles.Count];
            var status = statuses[i];
            // TotalMedia is 2, 4 and 6. A job in Printing status reports half of them as printed,
            // so 6 / 2 = 3 for the third job.
            var mediaCount = (i + 1) * 2;

            var printJob = CreatePrintJob(jobNames[i], profile.Id, status, mediaCount);
            printJobs.Add(printJob);
        }

        return printJobs;
    }

    private IPrintJob CreatePrintJob(string name, long profileId, PrintJobStatus status, int mediaCount)
    {
        var printJob = _printJobRepository.New();
        printJob.Name = name;
        printJob.Description = $"{DemoDataMarker} Demo print job for testing";
        printJob.PrintingProfileId = profileId;
        printJob.Status = status;
        printJob.TotalMedia = mediaCount;
        printJob.PrintedMedia = status == PrintJobStatus.Completed ? mediaCount : (status == PrintJobStatus.Printing ? mediaCount / 2 : 0);
        // Jobs in Waiting status have no start time. Only Completed jobs get CompletedAt.
        printJob.StartedAt = status != PrintJobStatus.Waiting ? DateTime.Now.AddHours(-1) : null;
        printJob.CompletedAt = status == PrintJobStatus.Completed ? DateTime.Now : null;
        _printJobRepository.Update(printJob);
        return printJob;
    }

    #endregion
}
