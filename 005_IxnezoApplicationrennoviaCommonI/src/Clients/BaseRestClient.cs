using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;
using Ixnezo.Application.rennovia.Common.Integration.Serialization;

namespace Ixnezo.Application.rennovia.Common.Integration.Clients;

public abstract class BaseRestClient
{
    protected BaseRestClient(HttpClient httpClient, JsonSerializerOptions jsonOptions,
        IRetryPolicy retryPolicy, ILogger logger)
    {
        HttpClient = httpClient;
        JsonOptions = jsonOptions;
        RetryPolicy = retryPolicy;
        Logger = logger;
    }

    protected HttpClient HttpClient { get; }

    protected JsonSerializerOptions JsonOptions { get; }

    protected IRetryPolicy RetryPolicy { get; }

    protected ILogger Logger { get; }

    protected Task<IValueResult<TValue>> GetAsync<TValue>(string relativePath, CancellationToken ct)
        where TValue : IDto, new()
    {
        return SendValueAsync<TValue>(HttpMethod.Get, relativePath, null, true, ct);
    }

    protected Task<IValuesResult<TValue>> GetListAsync<TValue>(string relativePath, CancellationToken ct)
        where TValue : IDto, new()
    {
        return SendListAsync<TValue>(HttpMethod.Get, relativePath, null, true, ct);
    }

    protected Task<IValueResult<TValue>> PostAsync<TValue, TBody>(string relativePath, TBody body,
        CancellationToken ct) where TValue : IDto, new()
    {
        // POST is marked non-idempotent, so 5xx replies are not retried for it.
        return SendValueAsync<TValue>(HttpMethod.Post, relativePath, () => JsonContent.Create(body, options: JsonOptions),
            false, ct);
    }

    protected Task<IValueResult<TValue>> PutAsync<TValue, TBody>(string relativePath, TBody body, CancellationToken ct)
        where TValue : IDto, new()
    {
        return SendValueAsync<TValue>(HttpMethod.Put, relativePath, () => JsonContent.Create(body, options: JsonOptions),
            true, ct);
    }

    protected Task<IValueResult<TValue>> DeleteAsync<TValue>(string relativePath, CancellationToken ct)
        where TValue : IDto, new()
    {
        return SendValueAsync<TValue>(HttpMethod.Delete, relativePath, null, true, ct);
    }

    protected async Task<IValueResult<TValue>> SendValueAsync<TValue>(HttpMethod method, string relativePath,
        Func<HttpContent>? contentFactory, bool isIdempotent, CancellationToken ct,
        IEnumerable<KeyValuePair<string, string>>? headers = null) where TValue : IDto, new()
    {
        var result = await SendWithRetryAsync<TValue>(method, relativePath, contentFactory, isIdempotent, ct, headers);
        if (result.TransportError is not null)
        {
            return ValueResult<TValue>.Failure(new[] { result.TransportError });
        }

        if (result.Envelope is null)
        {
            return ValueResult<TValue>.Failure(new[] { MalformedEnvelopeError() });
        }

        // A successful envelope without a value is treated as failure for single values, unlike
        // lists.
        if (result.Envelope.Ok && result.Envelope.Value is not null)
        {
            return ValueResult<TValue>.Success(result.Envelope.Value);
        }

        return ValueResult<TValue>.Failure(
            ApiEnvelopeReader.ToDomainErrors(result.Envelope.Errors, result.StatusCode));
    }

    protected async Task<IValuesResult<TValue>> SendListAsync<TValue>(HttpMethod method, string relativePath,
        Func<HttpContent>? contentFactory, bool isIdempotent, CancellationToken ct) where TValue : IDto, new()
    {
        var result = await SendWithRetryAsync<List<TValue>>(method, relativePath, contentFactory, isIdempotent, ct);
        if (result.TransportError is not null)
        {
            return ValuesResult<TValue>.Failure(new[] { result.TransportError });
        }

        if (result.Envelope is null)
        {
            return ValuesResult<TValue>.Failure(new[] { MalformedEnvelopeError() });
        }

        if (result.Envelope.Ok)
        {
            // For lists, an ok envelope with no value becomes an empty list rather than a failure.
            return ValuesResult<TValue>.Success(result.Envelope.Value ?? new List<TValue>());
        }

        return ValuesResult<TValue>.Failure(
            ApiEnvelopeReader.ToDomainErrors(result.Envelope.Errors, result.StatusCode));
    }

    /// <summary>
    /// Returns exactly one outcome: an envelope with its status, or a transport error with 503 as
    /// placeholder status when every transport attempt failed.
    /// </summary>
    protected async Task<(HttpStatusCode StatusCode, ApiEnvelopeDto<TValue>? Envelope, IError? TransportError)>
        SendWithRetryAsync<TValue>(HttpMethod method, string relativePath, Func<HttpContent>? contentFactory,
            bool isIdempotent, CancellationToken ct, IEnumerable<KeyValuePair<string, string>>? headers = null)
    {
        var attempt = 0;
        IError? lastTransportError;
        while (true)
        {
            attempt++;
            HttpResponseMessage? response = null;
            lastTransportError = null;
            var statusCode = 0;
            try
            {
                // A fresh request message and content per attempt, because an HttpRequestMessage
                // cannot be sent twice and disposing it also disposes its content.
                using var request = new HttpRequestMessage(method, relativePath);
                if (contentFactory is not null)
                {
                    request.Content = contentFactory();
                }

                foreach (var (name, value) in headers ?? [])
                {
                    request.Headers.TryAddWithoutValidation(name, value);
                }

                // Only headers are awaited here; the body is read later by ApiEnvelopeReader, so
                // the response must stay alive until then.
                response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
                statusCode = (int)response.StatusCode;
            }
            catch (TaskCanceledException) when (!ct.IsCancellationRequested)
            {
                lastTransportError = TransportTimeoutError();
            }
            catch (HttpRequestException ex)
            {
                lastTransportError = TransportError(ex);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                lastTransportError = TransportError(ex);
            }

            if (lastTransportError is null && response is not null)
            {
                if (response.IsSuccessStatusCode)
                {
                    try
                    {
                        var okEnvelope = await ApiEnvelopeReader.ReadAsync<TValue>(response, JsonOptions, ct);
                        return (response.StatusCode, okEnvelope, null);
                    }
                    finally
                    {
                        response.Dispose();
                    }
                }

                // Non-success replies consult the policy; when it declines, the error body is
                // still parsed so its errors reach the caller.
                var delay = RetryPolicy.GetNextDelay(attempt, statusCode, isIdempotent);
                if (delay is not { } backOff)
                {
                    try
                    {
                        var envelope = await ApiEnvelopeReader.ReadAsync<TValue>(response, JsonOptions, ct);
                        return (response.StatusCode, envelope, null);
                    }
                    finally
                    {
                        response.Dispose();
                    }
                }

                Logger.LogWarning("Shop API {Status} for {Method} {Path}; retry #{Attempt} in {Delay}.", statusCode,
                    method, relativePath, attempt, backOff);
                // The response is disposed before the delay, so a cancelled delay leaves nothing open.
                response.Dispose();
                await Task.Delay(backOff, ct);
            }
            else
            {
                // Transport failures are handed to the policy as status 0.
                var delay = RetryPolicy.GetNextDelay(attempt, 0, isIdempotent);
                if (delay is null)
                {
                    break;
                }

                Logger.LogWarning("Shop API transport error for {Method} {Path}; retry #{Attempt} in {Delay}.", method,
                    relativePath, attempt, delay.Value);
                await Task.Delay(delay.Value, ct);
            }
        }

        return (HttpStatusCode.ServiceUnavailable, null, lastTransportError);
    }

    /// <summary>
    /// Skips pairs with null or empty values; the first kept pair gets '?', later ones '&amp;'.
    /// Example: ("a","1"),("b",null),("c","x y") gives "?a=1&amp;c=x%20y". Returns an empty string
    /// when nothing is kept.
    /// </summary>
    protected static string BuildQuery(IEnumerable<KeyValuePair<string, string?>> parts)
    {
        var builder = new StringBuilder();
        var first = true;
        foreach (var (key, value) in parts)
        {
            if (string.IsNullOrEmpty(value))
            {
                continue;
            }

            builder.Append(first ? '?' : '&');
            first = false;
            builder.Append(Uri.EscapeDataString(key));
            builder.Append('=');
            builder.Append(Uri.EscapeDataString(value));
        }

        return builder.ToString();
    }

    protected static IError MalformedEnvelopeError()
    {
        return new Error("Malformed response envelope from shop API.", 5510, ErrorLevelEnum.Error);
    }

    protected static IError TransportTimeoutError()
    {
        return new Error("Shop API request timed out.", 5500, ErrorLevelEnum.Error);
    }

    protected static IError TransportError(Exception ex)
    {
        return new Error("Shop API unreachable: " + ex.Message, 5500, ErrorLevelEnum.Error);
    }
}
