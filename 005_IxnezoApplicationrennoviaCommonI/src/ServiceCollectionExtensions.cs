/*
 * Registers the shop sync client and its dependencies in a dependency-injection container. The
 * bound options object and a default retry policy are registered first, and the client singleton
 * is built from them.
 */
using Microsoft.Extensions.DependencyInjection;
using Ixnezo.Application.rennovia.Common.Integration.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

namespace Ixnezo.Application.rennovia.Common.Integration;

public static class ServiceCollectionExtensions
{
    /// <summary>Registers the singleton <see cref="IShopSyncClient"/> and its options/retry policy.</summary>
    public static IServiceCollection AddRennoViaShopSyncClient(this IServiceCollection services,
        Action<ShopApiOptions> configure)
    {
        services.Configure(configure);
        // Exposes the bound options through the interface the client needs, so every consumer
        // shares one options instance.
        services.AddSingleton<IShopApiOptions>(sp => sp.GetRequiredService<Microsoft.Extensions.Options.IOptions<ShopApiOptions>>().Value);
        services.AddSingleton<IRetryPolicy, DefaultRetryPolicy>();
        // A factory lambda is used so that the client creates and owns its own HttpClient, and so
        // that a missing logger factory is tolerated through GetService rather than failing.
        services.AddSingleton<IShopSyncClient>(sp => new ShopSyncClient(
            sp.GetRequiredService<IShopApiOptions>(),
            loggerFactory: sp.GetService<Microsoft.Extensions.Logging.ILoggerFactory>(),
            retryPolicy: sp.GetRequiredService<IRetryPolicy>()));
        return services;
    }
}
