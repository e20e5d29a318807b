using Microsoft.Extensions.DependencyInjection;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

public static class WizardServiceCollectionExtensions
{
    /// <summary>
    /// Only the factory is registered; step view models are built by hand inside it, not resolved
    /// from the container.
    /// </summary>
    public static IServiceCollection AddOrderPrintToolWizard(this IServiceCollection services)
    {
        // BatchWizardFactory konstruuje BatchWizardViewModel + 5 Step VM
        // s konkrétními per-step závislostmi z DI containeru.
        services.AddSingleton<IBatchWizardFactory, BatchWizardFactory>();
        return services;
    }
}
