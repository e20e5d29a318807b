using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Webhooks;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients
{
    /// <summary>
    /// REST-based client for WP API webhook operations.
    /// </summary>
    public class WebhookClient : BaseRestClient, IWebhookClient
    {
        /// <summary>
        /// Sending, retrying, serialization and logging are delegated to the base client; this
        /// class only supplies routes and payloads.
        /// </summary>
        public WebhookClient(
            HttpClient httpClient,
            JsonSerializerOptions jsonOptions,
            IRetryPolicy retryPolicy,
            ILogger<WebhookClient> logger)
            : base(httpClient, jsonOptions, retryPolicy, logger)
        {
        }

        /// <inheritdoc />
        public Task<IValuesResult<WebhookDto>> ListAsync(CancellationToken ct = default)
            => GetListAsync<WebhookDto>("webhooks", ct);

        /// <inheritdoc />
        public Task<IValueResult<WebhookCreateResultDto>> CreateAsync(WebhookCreateDto webhook, CancellationToken ct = default)
            => PostAsync<WebhookCreateResultDto, WebhookCreateDto>("webhooks", webhook, ct);

        /// <inheritdoc />
        public Task<IValueResult<DeleteResultDto>> DeleteAsync(long wpId, CancellationToken ct = default)
            => DeleteAsync<DeleteResultDto>($"webhooks/{wpId}", ct);
    }
}
