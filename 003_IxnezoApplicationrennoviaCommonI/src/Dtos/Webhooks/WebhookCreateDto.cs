using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Webhooks;

/// <summary>A webhook to register at the shop.</summary>
public class WebhookCreateDto : IDto
{
}
