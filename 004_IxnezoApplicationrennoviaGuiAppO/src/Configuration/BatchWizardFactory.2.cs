using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard;
using System;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

/// <summary>
/// Builds a new wizard per call; all five steps share one WizardState instance created here.
/// </summary>
public class BatchWizardFactory : IBatchWizardFactory
{
    private readonly IServiceProvider _services;

    public BatchWizardFactory(IServiceProvider services)
    {
        _services = services;
    }

    public BatchWizardViewModel Create()
    {
        // A fresh state per Create keeps separate wizard runs from sharing selections.
        var state = new WizardState();
        var scopeFactory = _services.GetRequiredService<IServiceScopeFactory>();
        var option = _services.GetRequiredService<OrderPrintToolOption>();
        var vm = _services.GetRequiredService<MainWindowViewModel>();
        var shopSync = _services.GetRequiredService<IShopSyncClient>();
        var rawIndex = _services.GetRequiredService<IPrintRawIndex>();
        var stagingService = _services.GetRequiredService<IBatchStagingService>();
        var labelExport = _services.GetRequiredService<ILabelExportService>();
        var syncService = _services.GetRequiredService<IPrintStatusSyncService>();
        // The folder picker is optional; step 4 receives null when none is registered.
        var folderPicker = _services.GetService<IFolderPicker>();

        // Without a logger factory, steps 3 to 5 get null loggers.
        var loggerFactory = _services.GetService<ILoggerFactory>();

        var step1 = new Step1SelectOrdersViewModel(scopeFactory, state, option, shopSync);
        var step2 = new Step2SelectItemsViewModel(scopeFactory, state);
        var step3 = new Step3MapRawsViewModel(
            scopeFactory,
            state,
            shopSync,
            rawIndex,
            option,
            loggerFactory?.CreateLogger<Step3MapRawsViewModel>());
        var step4 = new Step4GenerateOutputViewModel(
            scopeFactory,
            state,
            option,
            stagingService,
            labelExport,
            syncService,
            shopSync,
            folderPicker,
            loggerFactory?.CreateLogger<Step4GenerateOutputViewModel>());
        var step5 = new Step5GenerateLabelsViewModel(
            scopeFactory,
            state,
            option,
            labelExport,
            loggerFactory?.CreateLogger<Step5GenerateLabelsViewModel>());

        // Step order in this array is the wizard's step order.
        return new BatchWizardViewModel(vm, state, [step1, step2, step3, step4, step5]);
    }
}
