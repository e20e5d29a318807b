using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Webhooks;

/// <summary>The shop's answer to a webhook registration.</summary>
public class WebhookCreateResultDto : IDto
{
}
