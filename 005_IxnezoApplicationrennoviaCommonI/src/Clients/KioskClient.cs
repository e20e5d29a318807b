/*
 * Drives a capture batch on the kiosk endpoints through reserve, finalize, status query, staged or
 * failed marking, abandon and single fetch, each keyed by the batch key in the path. Every call
 * goes through the shared base methods. Only reserve post-processes its result, turning the
 * service's 5009 error code into 6205 before the caller sees it.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Kiosk;
using System.Net.Http.Json;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

/// <summary>HTTP client for the kiosk-side capture-aggregation endpoints.</summary>
public class KioskClient(
    HttpClient httpClient,
    System.Text.Json.JsonSerializerOptions jsonOptions,
    IRetryPolicy retryPolicy,
    Microsoft.Extensions.Logging.ILogger<KioskClient> logger)
    : BaseRestClient(httpClient, jsonOptions, retryPolicy, logger), IKioskClient
{
    /// <inheritdoc />
    public async Task<IValueResult<KioskAggregationDto>> ReserveAggregationAsync(
        KioskAggregationReserveDto body, CancellationToken ct = default)
    {
        var result = await PostAsync<KioskAggregationDto, KioskAggregationReserveDto>(
            "kiosk/aggregations", body, ct);

        // Successful results come back untouched; only failures are inspected for the conflict
        // code.
        return result.IsSuccess ? result : RemapConflict(result, body.AggKey);
    }

    /// <summary>
    /// Remaps a reserve-time conflict answered with code 5009 to the local reserve-conflict code 6205;
    /// all other errors are passed through unchanged.
    /// </summary>
    private static IValueResult<KioskAggregationDto> RemapConflict(
        IValueResult<KioskAggregationDto> result, string aggKey)
    {
        // A null error collection is treated as empty, which finds no 5009 and hands the original
        // failure back.
        var errors = result.Errors?.ToList() ?? new List<IError>();
        if (!errors.Any(e => e.Code == ErrorCodes.Integration.VersionConflict))
            return result;

        // Each 5009 error is rebuilt with code 6205 and keeps its message, level and timestamp.
        // Other errors keep their place, so [5009, 4000] becomes [6205, 4000] in a new failure
        // result.
        return ValueResult<KioskAggregationDto>.Failure(errors
            .Select(e => e.Code == ErrorCodes.Integration.VersionConflict
                ? (IError)new Error(e.Message, 6205, e.Level, e.Timestamp)
                : e)
            .ToList());
    }

    /// <inheritdoc />
    public Task<IValueResult<KioskAggregationDto>> FinalizeAggregationAsync(
        string aggKey, IReadOnlyList<KioskPhotoCreateDto> photos, CancellationToken ct = default)
    {
        // A null photo list is sent as an empty list, so the body always carries a Photos array.
        var body = new KioskFinalizeDto { Photos = photos?.ToList() ?? new List<KioskPhotoCreateDto>() };
        return PutAsync<KioskAggregationDto, KioskFinalizeDto>($"kiosk/aggregations/{aggKey}", body, ct);
    }

    /// <inheritdoc />
    public Task<IValuesResult<KioskStatusDto>> GetStatusesAsync(
        IReadOnlyList<string> aggKeys, CancellationToken ct = default)
    {
        var body = new KioskStatusQueryDto { AggKeys = aggKeys?.ToList() ?? new List<string>() };

        // The status query is sent as a POST with the keys in the body. The content is supplied
        // through a delegate and serialized with the same JSON options as the other calls.
        return SendListAsync<KioskStatusDto>(HttpMethod.Post, "kiosk/aggregations/status",
            () => JsonContent.Create(body, options: JsonOptions), false, ct);
    }

    /// <inheritdoc />
    public Task<IValueResult<KioskAckDto>> MarkStagedAsync(string aggKey, CancellationToken ct = default)
        => PostAsync<KioskAckDto, object>($"kiosk/aggregations/{aggKey}/staged", new object(), ct);

    /// <inheritdoc />
    public Task<IValueResult<KioskAckDto>> MarkFailedAsync(string aggKey, string reason, string? expectedStatus,
        CancellationToken ct = default)
        => PostAsync<KioskAckDto, KioskFailDto>($"kiosk/aggregations/{aggKey}/failed",
            new KioskFailDto { Reason = reason, ExpectedStatus = expectedStatus ?? string.Empty }, ct);

    /// <inheritdoc />
    public Task<IValueResult<KioskAckDto>> AbandonAsync(string aggKey, CancellationToken ct = default)
        => DeleteAsync<KioskAckDto>($"kiosk/aggregations/{aggKey}", ct);

    /// <inheritdoc />
    public Task<IValueResult<KioskAggregationDto>> GetAsync(string aggKey, CancellationToken ct = default)
        => base.GetAsync<KioskAggregationDto>($"kiosk/aggregations/{aggKey}", ct);
}
