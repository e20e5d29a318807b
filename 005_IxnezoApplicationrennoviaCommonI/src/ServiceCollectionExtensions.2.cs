using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Integration.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;

namespace Ixnezo.Application.rennovia.Common.Integration;

/// <summary>
/// DI registration helpers for the Shop→PMNF sync client.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers <see cref="IShopSyncClient"/> and its <see cref="ShopApiOptions"/> on the
    /// service collection.
    /// </summary>
    /// <param name="services">The DI service collection.</param>
    /// <param name="configure">Options configuration delegate.</param>
    /// <returns>The service collection for fluent chaining.</returns>
    public static IServiceCollection AddRennoViaShopSyncClient(
        this IServiceCollection services,
        Action<ShopApiOptions> configure)
    {
        services.Configure(configure);
        services.AddSingleton<IShopApiOptions>(sp =>
            sp.GetRequiredService<Microsoft.Extensions.Options.IOptions<ShopApiOptions>>().Value);
        services.AddSingleton<IRetryPolicy, DefaultRetryPolicy>();

        services.AddSingleton<IShopSyncClient>(sp =>
        {
            var options = sp.GetRequiredService<IShopApiOptions>();
            var logger = sp.GetService<ILoggerFactory>();
            var retry = sp.GetRequiredService<IRetryPolicy>();
            return new ShopSyncClient(options, loggerFactory: logger, retryPolicy: retry);
        });

        return services;
    }
}
