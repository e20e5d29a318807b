using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Kiosk;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;
using Ixnezo.Application.rennovia.Common.Business.Services;
using Ixnezo.Application.rennovia.Common.Business.Services.Kiosk;
using Ixnezo.Application.rennovia.Common.Business.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Business.Services.Update;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Helpers;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;
using Ixnezo.Application.rennovia.Common.Data.Mapping;
using Ixnezo.Application.rennovia.Common.Data.Repositories;
using Ixnezo.Application.rennovia.Common.Integration;
using Ixnezo.Application.rennovia.Common.Integration.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Mappings;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

/// <summary>
/// Extension methods for configuring dependency injection services
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Adds all OrderPrintTool services to the service collection
    /// </summary>
    /// <param name="services">The service collection</param>
    /// <param name="option">Print tool configuration option</param>
    /// <returns>The service collection</returns>
    public static IServiceCollection AddOrderPrintToolServices(this IServiceCollection services, OrderPrintToolOption option)
    {
        // Registration order has one side effect: AddDbContext creates the database directories
        // immediately, before any provider is built. The other steps only add registrations, which
        // are resolved lazily.
        return services
            .AddOrderPrintToolShell(option)
            .AddDbContext(option)
            .AddRepositories()
            .AddBusinessServices()
            .AddShopSyncIntegration()
            .AddOrderPrintServices()
            .AddSelfUpdater();
    }

    /// <summary>
    /// Wires the self-update stack: the shared HTTP client, the
    /// IUpdateClient + IFileVerifier + IUpdateService chain, and the
    /// installer that points at rennovia.Updater.exe beside
    /// this binary.
    /// </summary>
    private static IServiceCollection AddSelfUpdater(this IServiceCollection services)
    {
        // One HttpClient is shared by everything that resolves HttpClient. Its timeout is read
        // from IUpdateOptions once, on first resolve, so later changes to HttpTimeoutSeconds only
        // apply after a restart.
        services.AddSingleton<HttpClient>(sp =>
        {
            var opt = sp.GetRequiredService<Common.Business.Itfc.Services.Update.IUpdateOptions>();
            return new HttpClient { Timeout = TimeSpan.FromSeconds(opt.HttpTimeoutSeconds) };
        });

        services.AddSingleton<IUpdateClient>(sp => new UpdateClient(
            sp.GetRequiredService<HttpClient>(),
            sp.GetService<ILogger<UpdateClient>>()));

        services.AddSingleton<IFileVerifier, Sha256FileVerifier>();

        // Every path is anchored to the running binary's directory, so the updater exe and the
        // host exe must sit in the same folder as the install root.
        services.AddSingleton<IFileInstaller>(sp =>
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            var hostExe = Path.Combine(baseDir, Assembly.GetEntryAssembly()?.GetName().Name + ".exe" ?? "rennovia.Gui.App.OrderPrintTool.exe");
            var updaterExe = Path.Combine(baseDir, "rennovia.Updater.exe");
            // shutdownHost can be called from a background thread, so it posts to the Avalonia UI
            // thread, where the desktop lifetime must be shut down.
            return new ZipFileInstaller(
                installRoot: baseDir,
                appHostExe: hostExe,
                updaterExe: updaterExe,
                shutdownHost: () => Dispatcher.UIThread.Post(() =>
                {
                    // Without a classic desktop lifetime there is nothing to shut down gracefully,
                    // so the process exits with code 0.
                    if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
                    {
                        lifetime.Shutdown(0);
                    }
                    else
                    {
                        System.Environment.Exit(0);
                    }
                }),
                logger: sp.GetService<ILogger<ZipFileInstaller>>());
        });

        services.AddSingleton<IUpdateService, UpdateService>();

        // Background update check timer
        services.AddSingleton<UpdateCheckTimer>();
        return services;
    }

    /// <summary>
    /// Adds Avalonia shell services without requiring a database connection
    /// </summary>
    /// <param name="services">The service collection</param>
    /// <param name="option">Print tool configuration option</param>
    /// <returns>The service collection</returns>
    public static IServiceCollection AddOrderPrintToolShell(this IServiceCollection services, OrderPrintToolOption option)
    {
        // Register the raw option first (so other services can inject it directly)
        services.AddSingleton<IOption>(option);
        // The same instance is registered as IOption, as the concrete type and, further down, as
        // IPrintToolOptions, so all three share one state.
        services.AddSingleton(option);

        // Register IShopApiOptions mapped from the print tool options
        services.AddSingleton<IShopApiOptions>(sp =>
        {
            var printToolOptions = sp.GetRequiredService<OrderPrintToolOption>();
            // The adapter is built once from the option singleton, so every IShopApiOptions
            // consumer sees the same option instance.
            return new ShopApiOptionsAdapter(printToolOptions);
        });

        // Register IUpdateOptions mapped from the print tool options
        services.AddSingleton<IUpdateOptions>(sp => new UpdateOptionsAdapter(
            sp.GetRequiredService<OrderPrintToolOption>()));

        // Configure logging
        services.AddLogging(builder =>
        {
            builder.AddConsole();
            builder.AddDebug();
            // DebugMode is read here at registration time; changing it afterwards does not change
            // the minimum log level.
            builder.SetMinimumLevel(option.DebugMode ? LogLevel.Debug : LogLevel.Information);
        });

        // Configure AutoMapper
        services.AddAutoMapper(cfg => { }, typeof(EntityMappingProfile), typeof(ShopSyncMappingProfile));

        // This method does not touch the database, so the shell can start even when the database
        // is unavailable.
        return services;
    }

    /// <summary>
    /// Registers the DbContext with SQLite
    /// </summary>
    private static IServiceCollection AddDbContext(this IServiceCollection services, OrderPrintToolOption option)
    {
        // Ensure database directory exists
        option.EnsureDirectoriesExist();

        // Register the DbContext as scoped
        services.AddScoped<RennoViaDbContext>(_ => new RennoViaDbContext(option.ConnectionString));

        // Database helper for ensuring database exists and checking connections
        services.AddScoped<DatabaseHelper>();

        // The DbContext is scoped, so each scope gets its own context on the same connection
        // string.
        return services;
    }

    /// <summary>
    /// Registers all repository services
    /// </summary>
    private static IServiceCollection AddRepositories(this IServiceCollection services)
    {
        services.AddScoped<IProductRepository, ProductRepository>();
        services.AddScoped<IProductCategoryRepository, ProductCategoryRepository>();
        services.AddScoped<IProductTreeRepository, ProductTreeRepository>();
        services.AddScoped<IProductCategoryPropertyRepository, ProductCategoryPropertyRepository>();
        services.AddScoped<IMandatoryProductRepository, MandatoryProductRepository>();
        services.AddScoped<IGlobalPropertyRepository, GlobalPropertyRepository>();
        services.AddScoped<IMediaRepository, MediaRepository>();
        services.AddScoped<IMediaCategoryRepository, MediaCategoryRepository>();

        // Order Print Tool repositories
        services.AddScoped<IOrderRepository, OrderRepository>();
        services.AddScoped<IOrderItemRepository, OrderItemRepository>();
        services.AddScoped<IPrintJobRepository, PrintJobRepository>();
        services.AddScoped<IPrintingProfileRepository, PrintingProfileRepository>();
        services.AddScoped<IPrintJobMediaRepository, PrintJobMediaRepository>();

        // Sync state repositories
        services.AddScoped<ISyncStateRepository, SyncStateRepository>();
        services.AddScoped<ISyncSessionRepository, SyncSessionRepository>();
        services.AddScoped<IShopSyncCursorRepository, ShopSyncCursorRepository>();
        services.AddScoped<IPrintStatusWriteQueueRepository, PrintStatusWriteQueueRepository>();

        // Kiosk repositories
        services.AddScoped<IKioskShipmentRepository, KioskShipmentRepository>();
        services.AddScoped<IKioskShipmentPhotoRepository, KioskShipmentPhotoRepository>();

        return services;
    }

    /// <summary>
    /// Registers all business services
    /// </summary>
    private static IServiceCollection AddBusinessServices(this IServiceCollection services)
    {
        services.AddScoped<IDatabaseService, DatabaseService>();
        services.AddScoped<IMediaService, MediaService>();
        services.AddScoped<IProductService, ProductService>();
        services.AddScoped<IProductCategoryService, ProductCategoryService>();
        services.AddScoped<IPropertyService, PropertyService>();

        // Order Print Tool business services
        services.AddScoped<IOrderService, OrderService>();
        services.AddScoped<IMediaCategoryService, MediaCategoryService>();
        services.AddScoped<IPrintJobService, PrintJobService>();
        services.AddScoped<IPrintingProfileService, PrintingProfileService>();
        services.AddScoped<IPrintJobMediaService, PrintJobMediaService>();
        services.AddScoped<ITransientSessionService, TransientSessionService>();

        return services;
    }

    /// <summary>
    /// Registers the ShopSync integration client and the OrderItem client accessor.
    /// </summary>
    private static IServiceCollection AddShopSyncIntegration(this IServiceCollection services)
    {
        services.AddSingleton<IRetryPolicy, DefaultRetryPolicy>();
        // The client is a singleton, so it holds the options, logger factory and retry policy it
        // got at first resolve for the rest of the process.
        services.AddSingleton<IShopSyncClient>(sp =>
        {
            var options = sp.GetRequiredService<IShopApiOptions>();
            var loggerFactory = sp.GetService<ILoggerFactory>();
            var retryPolicy = sp.GetRequiredService<IRetryPolicy>();
            return new ShopSyncClient(options, loggerFactory: loggerFactory, retryPolicy: retryPolicy);
        });
        // OrderItems is taken from the singleton ShopSync client, so every IOrderItemClient
        // consumer shares that client's instance.
        services.AddSingleton<IOrderItemClient>(sp => sp.GetRequiredService<IShopSyncClient>().OrderItems);

        return services;
    }

    /// <summary>
    /// Registers the order-print business commands (pull, raw resolver, batch
    /// stager, label export/group, folder picker, status-sync).
    /// </summary>
    private static IServiceCollection AddOrderPrintServices(this IServiceCollection services)
    {
        services.AddScoped<IOrderPrintPullService, OrderPrintPullService>();
        services.AddSingleton<IPrintToolOptions>(sp => sp.GetRequiredService<OrderPrintToolOption>());
        // Singletons in this block are resolved from the root provider. They must not take scoped
        // services such as repositories or the DbContext.
        services.AddSingleton<IPrintRawIndex, RawImageResolver>();
        services.AddScoped<IBatchStagingService, BatchStager>();
        services.AddSingleton<ILabelExportService, LabelExportService>();
        services.AddScoped<LabelGroupResolver>();
        services.AddSingleton<IFolderPicker, WindowFolderPicker>();
        services.AddScoped<IPrintStatusSyncService, PrintStatusSyncService>();

        // Background print status drain timer
        services.AddSingleton<PrintStatusDrainTimer>();

        // Photo kiosk: options, in-flight registry, shipment service, drain timer, clipboard
        services.AddSingleton<IKioskOptions>(sp => sp.GetRequiredService<OrderPrintToolOption>());
        services.AddSingleton<IKioskInFlightRegistry, KioskInFlightRegistry>();
        services.AddScoped<IKioskShipmentService, KioskShipmentService>();
        services.AddSingleton<KioskDrainTimer>();
        services.AddSingleton<IClipboardService, WindowClipboardService>();

        return services;
    }

    /// <summary>
    /// Initializes the database by ensuring it exists and has correct schema
    /// </summary>
    /// <param name="serviceProvider">The service provider</param>
    /// <returns>True if initialization was successful</returns>
    public static bool InitializeDatabase(this IServiceProvider serviceProvider)
    {
        // The scope disposes the scoped DbContext and services once initialization finishes.
        using var scope = serviceProvider.CreateScope();
        var databaseService = scope.ServiceProvider.GetRequiredService<IDatabaseService>();
        var result = databaseService.EnsureDatabaseCreatedAndMigrated();

        // Only the success flag is returned; any error detail carried by the result is dropped
        // here.
        return result.IsSuccess;
    }
}
