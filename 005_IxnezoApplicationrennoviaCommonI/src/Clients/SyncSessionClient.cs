using System.Text.Json;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Sync;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>
/// Client for the server-side sync session that a batch of changes runs in; a session is started,
/// then committed or rolled back by its id.
/// </summary>
public class SyncSessionClient(
    HttpClient httpClient,
    JsonSerializerOptions jsonOptions,
    IRetryPolicy retryPolicy,
    ILogger<SyncSessionClient> logger)
    : BaseRestClient(httpClient, jsonOptions, retryPolicy, logger), ISyncSessionClient
{
    public Task<IValueResult<SyncSessionResultDto>> StartAsync(SyncSessionStartDto start, CancellationToken ct = default)
        => PostAsync<SyncSessionResultDto, SyncSessionStartDto>("sync-sessions", start, ct);

    /// <summary>
    /// Commit and rollback carry no data, but an empty object is posted so the request has a JSON
    /// body.
    /// </summary>
    public Task<IValueResult<SyncSessionResultDto>> CommitAsync(long sessionId, CancellationToken ct = default)
        => PostAsync<SyncSessionResultDto, object>($"sync-sessions/{sessionId}/commit", new { }, ct);

    public Task<IValueResult<SyncSessionResultDto>> RollbackAsync(long sessionId, CancellationToken ct = default)
        => PostAsync<SyncSessionResultDto, object>($"sync-sessions/{sessionId}/rollback", new { }, ct);
}
