/*
 * Builds a new five-step batch wizard on each call. It pulls shared services from the provider,
 * creates one WizardState and hands it to every step, so the steps pass data to one another
 * through that object. The steps are then placed in the wizard in fixed order.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration
{
    /// <summary>
    /// Factory pro tvorbu nového <see cref="BatchWizardViewModel"/>.
    /// WizardState je nový při každém Create().
    /// </summary>
    public class BatchWizardFactory : IBatchWizardFactory
    {
        /// <summary>
        /// The provider the factory itself was constructed with; every service is resolved from it.
        /// </summary>
        private readonly IServiceProvider _services;

        public BatchWizardFactory(IServiceProvider services)
        {
            _services = services;
        }

        public BatchWizardViewModel Create()
        {
            // A new state for every wizard, so a new run never sees selections from an earlier
            // one.
            var state = new WizardState();
            // Each step receives the scope factory.
            var scopeFactory = _services.GetRequiredService<IServiceScopeFactory>();
            var option = _services.GetRequiredService<OrderPrintToolOption>();
            var parent = _services.GetRequiredService<MainWindowViewModel>();
            var shopSync = _services.GetRequiredService<IShopSyncClient>();
            var rawIndex = _services.GetRequiredService<IPrintRawIndex>();
            var stagingService = _services.GetRequiredService<IBatchStagingService>();
            var labelExportService = _services.GetRequiredService<ILabelExportService>();
            var syncService = _services.GetRequiredService<IPrintStatusSyncService>();
            // GetService returns null when the service is not registered, so the folder picker is
            // optional for Step4.
            var folderPicker = _services.GetService<IFolderPicker>();
            // When no logger factory is registered, the null-conditional calls below give the
            // steps null loggers.
            var loggerFactory = _services.GetService<Microsoft.Extensions.Logging.ILoggerFactory>();

            var step1 = new Step1SelectOrdersViewModel(scopeFactory, state, option, shopSync);
            var step2 = new Step2SelectItemsViewModel(scopeFactory, state);
            var step3 = new Step3MapRawsViewModel(
                scopeFactory, state, shopSync, rawIndex, option,
                loggerFactory?.CreateLogger<Step3MapRawsViewModel>());
            var step4 = new Step4GenerateOutputViewModel(
                scopeFactory, state, option, stagingService, labelExportService, syncService, shopSync, folderPicker,
                loggerFactory?.CreateLogger<Step4GenerateOutputViewModel>());
            var step5 = new Step5GenerateLabelsViewModel(
                scopeFactory, state, option, labelExportService,
                loggerFactory?.CreateLogger<Step5GenerateLabelsViewModel>());

            // The array order sets the step order, Step1 through Step5; all five share the same
            // state.
            return new BatchWizardViewModel(parent, state, new IWizardStep[] { step1, step2, step3, step4, step5 });
        }
    }
}
