/*
 * Registers the batch wizard factory with dependency injection.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration
{
    /// <summary>
    /// Composition root registrace Wizardu.
    /// </summary>
    public static class WizardServiceCollectionExtensions
    {
        public static IServiceCollection AddOrderPrintToolWizard(this IServiceCollection services)
        {
            // A single factory instance serves the whole application, which works because every
            // Create call builds a fresh wizard.
            services.AddSingleton<IBatchWizardFactory, BatchWizardFactory>();
            return services;
        }
    }
}
