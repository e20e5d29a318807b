using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Webhooks;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

/// <summary>Webhook registration.</summary>
public interface IWebhookClient
{
    /// <summary>List webhooks.</summary>
    Task<IValuesResult<WebhookDto>> ListAsync(CancellationToken ct = default);

    /// <summary>Create a webhook.</summary>
    Task<IValueResult<WebhookCreateResultDto>> CreateAsync(
        WebhookCreateDto webhook,
        CancellationToken ct = default
    );

    /// <summary>Delete a webhook.</summary>
    Task<IValueResult<DeleteResultDto>> DeleteAsync(long wpId, CancellationToken ct = default);
}
