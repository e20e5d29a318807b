namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;

/// <summary>Retry/backoff decision point.</summary>
public interface IRetryPolicy
{
    /// <summary>
    /// The delay before the next attempt, or <c>null</c> to stop retrying.
    /// </summary>
    /// <param name="attemptNumber">Attempt number of the attempt that just failed.</param>
    /// <param name="statusCode">The HTTP status code of the failed attempt.</param>
    /// <param name="isIdempotent">Whether the request is safe to retry.</param>
    TimeSpan? GetNextDelay(int attemptNumber, int statusCode, bool isIdempotent);
}
