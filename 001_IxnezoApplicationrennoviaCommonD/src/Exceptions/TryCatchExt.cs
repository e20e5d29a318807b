namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;

using System;

public static class TryCatchExt
{
    /// <summary>
    /// The value returned by fnc is discarded; only whether it threw matters. A null fnc is treated
    /// as success and gives null.
    /// </summary>
    public static Exception? TryCatch<TResult>(this object owner, Func<TResult> fnc)
    {
        ArgumentNullException.ThrowIfNull(owner);
        if (fnc == null)
            return null;

        try
        {
            fnc.Invoke();
        }
        catch (Exception ex)
        {
            return ex;
        }

        return null;
    }

    /// <summary>
    /// Gives the caught exception instead of rethrowing it, and null when the call succeeds.
    /// </summary>
    public static Exception? TryCatch(this object owner, Action fnc)
    {
        ArgumentNullException.ThrowIfNull(owner);
        if (fnc == null)
            return null;

        try
        {
            fnc.Invoke();
        }
        catch (Exception ex)
        {
            return ex;
        }

        return null;
    }
}
