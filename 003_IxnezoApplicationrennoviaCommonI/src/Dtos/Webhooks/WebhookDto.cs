using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Webhooks;

/// <summary>A webhook registered at the shop.</summary>
public class WebhookDto : IDto
{
}
