using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

/// <summary>
/// The shop REST API: one sub-client per entity, plus a sync session whose header tags every
/// request until the scope ends.
/// </summary>
public interface IShopSyncClient
{
    IPingClient Health { get; }
    IProductClient Products { get; }
    IProductCategoryClient ProductCategories { get; }
    IProductAttributeClient ProductAttributes { get; }
    IGlobalPropertyClient GlobalProperties { get; }
    IMediaClient Media { get; }
    IMediaCategoryClient MediaCategories { get; }
    IOrderClient Orders { get; }
    IOrderItemClient OrderItems { get; }
    IMandatoryProductClient MandatoryProducts { get; }
    IVariantTemplateClient VariantTemplates { get; }
    ISyncSessionClient SyncSessions { get; }
    ISyncLogClient SyncLog { get; }
    IWebhookClient Webhooks { get; }
    IKioskClient Kiosk { get; }

    /// <summary>Starts a sync session; the scope rolls it back on dispose unless committed.</summary>
    Task<ISyncSessionScope> BeginSessionAsync(string type, string direction,
        long? pmnfSessionId = null, CancellationToken ct = default);
}
