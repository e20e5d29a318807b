/*
 * Wraps one HttpClient shared by fifteen per-entity sub-clients that all receive the same
 * serializer options, retry policy and per-type loggers. The constructor either builds and owns
 * that HttpClient or configures one supplied by the caller. BeginSessionAsync starts a sync
 * session and puts the session id in the shared default headers, so every later request from any
 * sub-client carries it. The returned scope removes that header when it commits, rolls back or is
 * disposed. Because the header lives on the shared client, only one session can be active per
 * instance, and a second BeginSessionAsync replaces the first session's header.
 */
using System.Globalization;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Sync;
using Ixnezo.Application.rennovia.Common.Integration.Serialization;

namespace Ixnezo.Application.rennovia.Common.Integration;

/// <summary>
/// HTTP client for the rennovia Shop REST API.
/// One typed member per entity, plus a <see cref="BeginSessionAsync"/> helper that manages
/// the sync-session header + commit/rollback lifecycle.
/// </summary>
public sealed class ShopSyncClient : IShopSyncClient, IDisposable
{
    public const string ApiKeyHeader = "X-PMNF-API-Key";
    public const string SessionHeader = "X-PMNF-Sync-Session";
    public const string ClientVersionHeader = "X-PMNF-Client-Version";

    /// <summary>
    /// This one instance is passed to every sub-client, so header changes made here affect all of
    /// their requests.
    /// </summary>
    private readonly HttpClient _httpClient;
    /// <summary>
    /// True only when the constructor created the HttpClient; Dispose uses it to leave a
    /// caller-supplied client alone.
    /// </summary>
    private readonly bool _ownsHttpClient;
    private readonly ILoggerFactory _loggerFactory;

    public IPingClient Health { get; }
    public IProductClient Products { get; }
    public IProductCategoryClient ProductCategories { get; }
    public IProductAttributeClient ProductAttributes { get; }
    public IGlobalPropertyClient GlobalProperties { get; }
    public IMediaClient Media { get; }
    public IMediaCategoryClient MediaCategories { get; }
    public IOrderClient Orders { get; }
    public IOrderItemClient OrderItems { get; }
    public IMandatoryProductClient MandatoryProducts { get; }
    public IVariantTemplateClient VariantTemplates { get; }
    public ISyncSessionClient SyncSessions { get; }
    public ISyncLogClient SyncLog { get; }
    public IWebhookClient Webhooks { get; }
    public IKioskClient Kiosk { get; }

    public ShopSyncClient(IShopApiOptions options, HttpClient? httpClient = null,
        ILoggerFactory? loggerFactory = null, IRetryPolicy? retryPolicy = null,
        JsonSerializerOptions? jsonOptions = null)
    {
        if (httpClient is null)
        {
            _httpClient = CreateHttpClient(options);
            _ownsHttpClient = true;
        }
        else
        {
            _httpClient = httpClient;
            _ownsHttpClient = false;
            // A caller-supplied client is still overwritten with the options' base address,
            // timeout and headers.
            ConfigureHttpClient(_httpClient, options);
        }

        _loggerFactory = loggerFactory ?? NullLoggerFactory.Instance;
        var serializerOptions = jsonOptions ?? JsonOptionsFactory.Create();
        // Each null argument falls back to a default, so the client can be built from options
        // alone.
        var policy = retryPolicy ?? new DefaultRetryPolicy();

        Health = new PingClient(_httpClient, serializerOptions, policy, _loggerFactory.CreateLogger<PingClient>());
        Products = new ProductClient(_httpClient, serializerOptions, policy, _loggerFactory.CreateLogger<ProductClient>());
        ProductCategories = new ProductCategoryClient(_httpClient, serializerOptions, policy, _loggerFactory.CreateLogger<ProductCategoryClient>());
        ProductAttributes = new ProductAttributeClient(_httpClient, serializerOptions, policy, _loggerFactory.CreateLogger<ProductAttributeClient>());
        GlobalProperties = new GlobalPropertyClient(_httpClient, serializerOptions, policy, _loggerFactory.CreateLogger<GlobalPropertyClient>());
        // Media is the only sub-client that also receives the options object.
        Media = new MediaClient(_httpClient, serializerOptions, policy, options, _loggerFactory.CreateLogger<MediaClient>());
        MediaCategories = new MediaCategoryClient(_httpClient, serializerOptions, policy, _loggerFactory.CreateLogger<MediaCategoryClient>());
        Orders = new OrderClient(_httpClient, serializerOptions, policy, _loggerFactory.CreateLogger<OrderClient>());
        OrderItems = new OrderItemClient(_httpClient, serializerOptions, policy, _loggerFactory.CreateLogger<OrderItemClient>());
        MandatoryProducts = new MandatoryProductClient(_httpClient, serializerOptions, policy, _loggerFactory.CreateLogger<MandatoryProductClient>());
        VariantTemplates = new VariantTemplateClient(_httpClient, serializerOptions, policy, _loggerFactory.CreateLogger<VariantTemplateClient>());
        SyncSessions = new SyncSessionClient(_httpClient, serializerOptions, policy, _loggerFactory.CreateLogger<SyncSessionClient>());
        SyncLog = new SyncLogClient(_httpClient, serializerOptions, policy, _loggerFactory.CreateLogger<SyncLogClient>());
        Webhooks = new WebhookClient(_httpClient, serializerOptions, policy, _loggerFactory.CreateLogger<WebhookClient>());
        Kiosk = new KioskClient(_httpClient, serializerOptions, policy, _loggerFactory.CreateLogger<KioskClient>());
    }

    /// <summary>
    /// Opens a sync session on the Shop and attaches its <c>X-PMNF-Sync-Session</c> header for the
    /// scope's lifetime. Call <see cref="ISyncSessionScope.CommitAsync"/> to keep the batch, or let
    /// the scope dispose without committing to roll it back.
    /// </summary>
    public async Task<ISyncSessionScope> BeginSessionAsync(string type, string direction,
        long? pmnfSessionId = null, CancellationToken ct = default)
    {
        // The start request is sent before any session header is set, so it is never tagged with
        // an older session.
        var start = await SyncSessions.StartAsync(
            new SyncSessionStartDto { Type = type, Direction = direction, PmnfSessionId = pmnfSessionId }, ct);
        // A failed start throws instead of returning a result; the message joins all error
        // messages with "; ".
        if (!start.IsSuccess)
            throw new InvalidOperationException(
                "Failed to start sync session: " + string.Join("; ", start.Errors.Select(e => e.Message)));

        var sessionId = start.Value.SessionId;
        // Remove comes before Add because DefaultRequestHeaders.Add appends and would otherwise
        // leave two session values.
        _httpClient.DefaultRequestHeaders.Remove(SessionHeader);
        // Invariant culture keeps the id as plain digits whatever the thread culture is.
        _httpClient.DefaultRequestHeaders.Add(SessionHeader, sessionId.ToString(CultureInfo.InvariantCulture));

        return new SyncSessionScope(this, sessionId);
    }

    /// <summary>
    /// Called by the scope; after this call, requests go out without a session tag.
    /// </summary>
    internal void ClearSessionHeader()
    {
        _httpClient.DefaultRequestHeaders.Remove(SessionHeader);
    }

    public void Dispose()
    {
        // A caller-supplied HttpClient is left for the caller to dispose.
        if (_ownsHttpClient)
            _httpClient.Dispose();
    }

    private static HttpClient CreateHttpClient(IShopApiOptions options)
    {
        var handler = new HttpClientHandler();
        if (!options.VerifyServerCertificate)
        {
            handler.ServerCertificateCustomValidationCallback = static (_, _, _, _) => true;
        }

        // disposeHandler true makes disposing the client also dispose the handler created above.
        var client = new HttpClient(handler, disposeHandler: true);
        ConfigureHttpClient(client, options);
        return client;
    }

    private static void ConfigureHttpClient(HttpClient client, IShopApiOptions options)
    {
        client.BaseAddress = options.BaseUrl;
        client.Timeout = options.Timeout;
        // Remove-then-Add replaces any existing key instead of sending two values.
        client.DefaultRequestHeaders.Remove(ApiKeyHeader);
        client.DefaultRequestHeaders.Add(ApiKeyHeader, options.ApiKey);
        // ParseAdd appends the product tokens parsed from options.UserAgent to the existing
        // User-Agent values.
        client.DefaultRequestHeaders.UserAgent.ParseAdd(options.UserAgent);
        client.DefaultRequestHeaders.Remove(ClientVersionHeader);
        client.DefaultRequestHeaders.Add(ClientVersionHeader, "1.2.0");
    }

    /// <summary>
    /// Tracks one session. After CommitAsync or RollbackAsync runs, disposal does nothing;
    /// otherwise disposal rolls the session back.
    /// </summary>
    private sealed class SyncSessionScope : ISyncSessionScope, IAsyncDisposable
    {
        private readonly ShopSyncClient _owner;
        private bool _finalized;

        public long SessionId { get; }

        public SyncSessionScope(ShopSyncClient owner, long sessionId)
        {
            _owner = owner;
            SessionId = sessionId;
        }

        public async Task<IResult> CommitAsync(CancellationToken ct = default)
        {
            // Set before the request, so a commit that fails or throws is not followed by an
            // automatic rollback on dispose.
            _finalized = true;
            // The header is cleared first, so the commit call itself is not tagged; the session id
            // goes in the call as an argument.
            _owner.ClearSessionHeader();
            var result = await _owner.SyncSessions.CommitAsync(SessionId, ct);
            // Only success or the error list is kept; any value from the commit response is
            // dropped.
            return result.IsSuccess ? Result.Ok : Result.Failure(result.Errors);
        }

        public async Task<IResult> RollbackAsync(CancellationToken ct = default)
        {
            _finalized = true;
            _owner.ClearSessionHeader();
            var result = await _owner.SyncSessions.RollbackAsync(SessionId, ct);
            return result.IsSuccess ? Result.Ok : Result.Failure(result.Errors);
        }

        public async ValueTask DisposeAsync()
        {
            if (_finalized)
                return;

            try
            {
                // Runs without a cancellation token, so disposal cannot be cancelled.
                await RollbackAsync();
            }
            catch
            {
                // Exceptions are swallowed so that disposal never throws, and the header is
                // removed again in case the rollback path did not reach it.
                _owner.ClearSessionHeader();
            }
        }
    }
}
