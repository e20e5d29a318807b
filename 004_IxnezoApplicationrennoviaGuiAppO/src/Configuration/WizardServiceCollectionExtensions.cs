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
            // Scoped, so the factory resolves the wizard's scoped services (staging, status sync)
            // from the scope the shell opens for each wizard run, not from the root provider.
            services.AddScoped<IBatchWizardFactory, BatchWizardFactory>();
            return services;
        }
    }
}
