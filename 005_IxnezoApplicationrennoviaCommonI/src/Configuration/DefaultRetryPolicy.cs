using Ixnezo.Application.rennovia.Common.Integration.Itfc.Configuration;

namespace Ixnezo.Application.rennovia.Common.Integration.Configuration;

public class DefaultRetryPolicy : IRetryPolicy
{
    private const int MaxTransportAttempts = 3;
    private const int MaxServerErrorAttempts = 2;

    public TimeSpan? GetNextDelay(int attemptNumber, int statusCode, bool isIdempotent)
    {
        // Status 0 means no response arrived; up to three attempts in total, with backoff.
        if (statusCode == 0)
        {
            return attemptNumber < MaxTransportAttempts ? BackOff(attemptNumber) : null;
        }

        if (statusCode == 429)
        {
            // Rate limiting waits a fixed 60 seconds and allows only one retry, idempotent or not.
            return attemptNumber < MaxServerErrorAttempts ? TimeSpan.FromSeconds(60) : null;
        }

        if (statusCode == 503)
        {
            return null;
        }

        if (statusCode is >= 500 and < 600)
        {
            // Other 5xx replies are retried once, and only for idempotent requests.
            return isIdempotent && attemptNumber < MaxServerErrorAttempts ? BackOff(attemptNumber) : null;
        }

        return null;
    }

    private static TimeSpan BackOff(int attemptNumber)
    {
        // Delay grows fourfold per attempt: attempt 1 waits 200 ms, attempt 2 waits 800 ms.
        return TimeSpan.FromMilliseconds(200 * Math.Pow(4, attemptNumber - 1));
    }
}
