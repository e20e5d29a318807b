/*
 * Builds one HttpClient that carries the API key, user agent and client version headers, then
 * passes that same client, one JSON options instance, one retry policy and per-type loggers to
 * every endpoint sub-client. BeginSessionAsync starts a plugin sync session, writes its id into
 * the session header on the shared client's DefaultRequestHeaders, and returns a scope that
 * removes the header again on commit, rollback or disposal. Because all sub-clients send through
 * that one client, every request made between BeginSessionAsync and the end of the scope carries
 * the session id. A second BeginSessionAsync replaces the header value, and ending either scope
 * clears it for both. Dispose releases the HttpClient only when this instance created it.
 */
using System.Net.Http;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Sync;
using Ixnezo.Application.rennovia.Common.Integration.Serialization;

namespace Ixnezo.Application.rennovia.Common.Integration;

/// <summary>
/// Top-level client for the Shop → RennoVia plugin API. Owns a configured
/// <see cref="HttpClient"/> with X-PMNF-API-Key, retry policy and JSON options, and
/// exposes one typed sub-client per plugin endpoint plus a sync-session-scoped
/// X-PMNF-Sync-Session header convenience.
/// </summary>
public sealed class ShopSyncClient : IShopSyncClient, IDisposable
{
    public const string ApiKeyHeader = "X-PMNF-API-Key";
    /// <summary>
    /// This header is present only while a session scope is open. BeginSessionAsync adds it and
    /// ClearSessionHeader removes it.
    /// </summary>
    public const string SessionHeader = "X-PMNF-Sync-Session";
    public const string ClientVersionHeader = "X-PMNF-Client-Version";

    private readonly HttpClient _httpClient;
    /// <summary>
    /// This flag is true only when the constructor built the client itself. Dispose checks it, so a
    /// client supplied by the caller is never disposed here.
    /// </summary>
    private readonly bool _ownsHttpClient;
    private readonly ILoggerFactory _loggerFactory;

    /// <inheritdoc />
    public IPingClient Ping { get; }

    /// <inheritdoc />
    public IProductClient Products { get; }

    /// <inheritdoc />
    public IProductCategoryClient ProductCategories { get; }

    /// <inheritdoc />
    public IProductAttributeClient ProductAttributes { get; }

    /// <inheritdoc />
    public IGlobalPropertyClient GlobalProperties { get; }

    /// <inheritdoc />
    public IMediaClient Media { get; }

    /// <inheritdoc />
    public IMediaCategoryClient MediaCategories { get; }

    /// <inheritdoc />
    public IOrderClient Orders { get; }

    /// <inheritdoc />
    public IOrderItemClient OrderItems { get; }

    /// <inheritdoc />
    public IMandatoryProductClient MandatoryProducts { get; }

    /// <inheritdoc />
    public IVariantTemplateClient VariantTemplates { get; }

    /// <inheritdoc />
    public ISyncSessionClient SyncSessions { get; }

    /// <inheritdoc />
    public ISyncLogClient SyncLog { get; }

    /// <inheritdoc />
    public IWebhookClient Webhooks { get; }

    /// <summary>Initialises a new instance against the configured plugin base URL.</summary>
    /// <param name="options">Connection options (base URL + API key + timeouts).</param>
    /// <param name="httpClient">
    /// Optional pre-configured <see cref="HttpClient"/>. If supplied, the caller owns its
    /// lifetime. If <see langword="null"/>, the client constructs and owns one.
    /// </param>
    /// <param name="loggerFactory">Optional logger factory.</param>
    /// <param name="retryPolicy">Optional retry policy. Defaults to <see cref="DefaultRetryPolicy"/>.</param>
    /// <param name="jsonOptions">Optional JSON options override.</param>
    public ShopSyncClient(
        IShopApiOptions options,
        HttpClient? httpClient = null,
        ILoggerFactory? loggerFactory = null,
        IRetryPolicy? retryPolicy = null,
        JsonSerializerOptions? jsonOptions = null)
    {
        // Both branches end in ConfigureHttpClient. A supplied client therefore also has its base
        // address, timeout and PMNF headers set from options.
        if (httpClient is null)
        {
            _httpClient = CreateHttpClient(options);
            _ownsHttpClient = true;
        }
        else
        {
            _httpClient = httpClient;
            _ownsHttpClient = false;
            ConfigureHttpClient(_httpClient, options);
        }

        // With the null factory as fallback, every sub-client below receives a non-null logger
        // even when no factory was registered.
        _loggerFactory = loggerFactory ?? Microsoft.Extensions.Logging.Abstractions.NullLoggerFactory.Instance;
        // These fallbacks are resolved once, so all sub-clients share the same options and retry
        // policy instances.
        JsonSerializerOptions effectiveJsonOptions = jsonOptions ?? JsonOptionsFactory.Create();
        IRetryPolicy effectiveRetryPolicy = retryPolicy ?? new DefaultRetryPolicy();

        Ping = new PingClient(_httpClient, effectiveJsonOptions, effectiveRetryPolicy, _loggerFactory.CreateLogger<PingClient>());
        Products = new ProductClient(_httpClient, effectiveJsonOptions, effectiveRetryPolicy, _loggerFactory.CreateLogger<ProductClient>());
        ProductCategories = new ProductCategoryClient(_httpClient, effectiveJsonOptions, effectiveRetryPolicy, _loggerFactory.CreateLogger<ProductCategoryClient>());
        ProductAttributes = new ProductAttributeClient(_httpClient, effectiveJsonOptions, effectiveRetryPolicy, _loggerFactory.CreateLogger<ProductAttributeClient>());
        GlobalProperties = new GlobalPropertyClient(_httpClient, effectiveJsonOptions, effectiveRetryPolicy, _loggerFactory.CreateLogger<GlobalPropertyClient>());
        // Media is the only sub-client that also receives the connection options.
        Media = new MediaClient(_httpClient, effectiveJsonOptions, effectiveRetryPolicy, options, _loggerFactory.CreateLogger<MediaClient>());
        MediaCategories = new MediaCategoryClient(_httpClient, effectiveJsonOptions, effectiveRetryPolicy, _loggerFactory.CreateLogger<MediaCategoryClient>());
        Orders = new OrderClient(_httpClient, effectiveJsonOptions, effectiveRetryPolicy, _loggerFactory.CreateLogger<OrderClient>());
        OrderItems = new OrderItemClient(_httpClient, effectiveJsonOptions, effectiveRetryPolicy, _loggerFactory.CreateLogger<OrderItemClient>());
        MandatoryProducts = new MandatoryProductClient(_httpClient, effectiveJsonOptions, effectiveRetryPolicy, _loggerFactory.CreateLogger<MandatoryProductClient>());
        VariantTemplates = new VariantTemplateClient(_httpClient, effectiveJsonOptions, effectiveRetryPolicy, _loggerFactory.CreateLogger<VariantTemplateClient>());
        SyncSessions = new SyncSessionClient(_httpClient, effectiveJsonOptions, effectiveRetryPolicy, _loggerFactory.CreateLogger<SyncSessionClient>());
        SyncLog = new SyncLogClient(_httpClient, effectiveJsonOptions, effectiveRetryPolicy, _loggerFactory.CreateLogger<SyncLogClient>());
        Webhooks = new WebhookClient(_httpClient, effectiveJsonOptions, effectiveRetryPolicy, _loggerFactory.CreateLogger<WebhookClient>());
    }

    /// <inheritdoc />
    public async Task<ISyncSessionScope> BeginSessionAsync(
        string type,
        string direction,
        long? pmnfSessionId = null,
        CancellationToken ct = default)
    {
        Data.Itfc.Dtos.General.IValueResult<Itfc.Dtos.Sync.SyncSessionResultDto> startResult =
            await SyncSessions.StartAsync(
                new SyncSessionStartDto { Type = type, Direction = direction, PmnfSessionId = pmnfSessionId },
                ct);

        // A failed start throws instead of returning a result, and no session header is set. For
        // example, errors "a" and "b" produce the message "Failed to start sync session: a; b".
        if (!startResult.IsSuccess)
        {
            throw new InvalidOperationException(
                $"Failed to start sync session: {string.Join("; ", startResult.Errors.Select(e => e.Message))}");
        }

        long sessionId = startResult.Value.SessionId;
        // HttpHeaders.Add appends to a header, so the old value is removed first. Without this, a
        // second session would send two session ids. The id is formatted with the invariant
        // culture.
        _httpClient.DefaultRequestHeaders.Remove(SessionHeader);
        _httpClient.DefaultRequestHeaders.Add(SessionHeader, sessionId.ToString(System.Globalization.CultureInfo.InvariantCulture));

        return new SyncSessionScope(this, sessionId);
    }

    /// <summary>
    /// This is internal so the nested scope, which holds only the owner reference, can remove the
    /// header.
    /// </summary>
    internal void ClearSessionHeader()
    {
        _httpClient.DefaultRequestHeaders.Remove(SessionHeader);
    }

    /// <summary>Disposes the underlying <see cref="HttpClient"/> when owned by this instance.</summary>
    public void Dispose()
    {
        if (_ownsHttpClient)
        {
            _httpClient.Dispose();
        }
    }

    /// <summary>
    /// The handler is disposed together with the client because disposeHandler is true.
    /// </summary>
    private static HttpClient CreateHttpClient(IShopApiOptions options)
    {
        HttpClientHandler handler = new HttpClientHandler();
        if (!options.VerifyServerCertificate)
        {
            handler.ServerCertificateCustomValidationCallback = static (_, _, _, _) => true;
        }

        HttpClient client = new HttpClient(handler, disposeHandler: true);
        ConfigureHttpClient(client, options);
        return client;
    }

    private static void ConfigureHttpClient(HttpClient client, IShopApiOptions options)
    {
        client.BaseAddress = options.BaseUrl;
        client.Timeout = options.Timeout;
        // Removing before adding keeps the API key to a single value, even when a supplied client
        // already carries the header.
        client.DefaultRequestHeaders.Remove(ApiKeyHeader);
        client.DefaultRequestHeaders.Add(ApiKeyHeader, options.ApiKey);
        client.DefaultRequestHeaders.UserAgent.ParseAdd(options.UserAgent);
        client.DefaultRequestHeaders.Remove(ClientVersionHeader);
        // This fixed client version string goes out on every request sent through this client.
        client.DefaultRequestHeaders.Add(ClientVersionHeader, "1.1.0");
    }

    /// <summary>Sync-session scope: clears the X-PMNF-Sync-Session header on Commit/Rollback.</summary>
    private sealed class SyncSessionScope : ISyncSessionScope, IAsyncDisposable
    {
        private readonly ShopSyncClient _owner;
        /// <summary>
        /// This is set at the start of Commit and Rollback, before the remote call. DisposeAsync
        /// then skips its automatic rollback after any explicit finish, even one that threw.
        /// </summary>
        private bool _finalized;

        public long SessionId { get; }

        public SyncSessionScope(ShopSyncClient owner, long sessionId)
        {
            _owner = owner;
            SessionId = sessionId;
        }

        public async Task<Data.Itfc.Dtos.General.IResult> CommitAsync(CancellationToken ct = default)
        {
            // The header is cleared before the commit request is sent, so that request goes out
            // without the session header. The session is named by the SessionId argument instead.
            _finalized = true;
            _owner.ClearSessionHeader();
            var result = await _owner.SyncSessions.CommitAsync(SessionId, ct);
            // The value result is reduced to a plain result, and on failure the plugin's errors
            // are passed along unchanged.
            return result.IsSuccess ? Result.Ok : Result.Failure(result.Errors);
        }

        public async Task<Data.Itfc.Dtos.General.IResult> RollbackAsync(CancellationToken ct = default)
        {
            _finalized = true;
            _owner.ClearSessionHeader();
            var result = await _owner.SyncSessions.RollbackAsync(SessionId, ct);
            return result.IsSuccess ? Result.Ok : Result.Failure(result.Errors);
        }

        public async ValueTask DisposeAsync()
        {
            // After an explicit Commit or Rollback, disposal does nothing.
            if (_finalized) return;
            // Default to rollback when the caller does not commit explicitly.
            try
            {
                // This call uses the default cancellation token, because DisposeAsync has none to
                // pass along.
                await RollbackAsync();
            }
            catch
            {
                // Any exception from the rollback is swallowed, so disposal itself never throws.
                // The header is removed once more here as well.
                _owner.ClearSessionHeader();
            }
        }
    }
}
