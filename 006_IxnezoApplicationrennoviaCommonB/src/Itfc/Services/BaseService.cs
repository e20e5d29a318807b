/*
 * Gives derived services a shared logger, mapper and option, a wrapper that turns any thrown
 * exception into the result type's own failure value, and a dispose pattern with a single hook.
 * Services run their work through Operation. On failure it logs the error with the calling
 * member's name, then looks up a static Failure method on the result type by reflection. Only when
 * neither that lookup nor the plain Result fallback applies is the exception rethrown.
 */
using System.Runtime.CompilerServices;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services;

/// <summary>
/// Base class for all services.
/// </summary>
public abstract class BaseService : IDisposable
{
    #region Protected Properties

    protected ILogger Logger { get; }

    protected Data.Itfc.Options.IOption Option { get; }

    protected IMapper Mapper { get; }

    #endregion

    #region Constructor(s)

    public BaseService(ILogger logger, IMapper mapper, Data.Itfc.Options.IOption option)
    {
        Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        Option = option ?? throw new ArgumentNullException(nameof(option));
    }

    #endregion

    /// <summary>
    /// The compiler fills in callerName with the calling member's name unless the caller passes it
    /// explicitly.
    /// </summary>
    protected TResult Operation<TResult>(Func<TResult> operation, [CallerMemberName] string? callerName = "unknown")
        where TResult : IResult
    {
        try
        {
            return operation();
        }
        catch (Exception ex)
        {
            var errorMessage = ex.Message;
                
            if (ex.InnerException != null)
                errorMessage += $" Inner: {ex.InnerException.Message}";

            Logger.LogError(ex, "Error during '{CallerName}' operation: {ErrorMessage}", callerName, errorMessage);
            
            var resultType = typeof(TResult);
                
            // A CodeException looks for a Failure overload taking CodeException, so the result can
            // keep the code-carrying exception; any other exception looks for Failure(Exception).
            var argType = ex is CodeException
                ? typeof(CodeException)
                : typeof(Exception);
                
            // Attempt to find static Failure(argType)
            var failureMethod = resultType.GetMethod("Failure", [argType]);
            
            if (failureMethod != null && failureMethod.IsStatic)
                return (TResult)failureMethod.Invoke(null, [ex])!;
                
            // Fallback for Result -> Result.Failure(Exception)
            if (resultType == typeof(Result))
            {
                if (ex is CodeException code)
                    return (TResult)(object)Result.Failure(code);
                return (TResult)(object)Result.Failure(ex);
            }
                
            // The bare throw keeps the original stack trace, and the error has already been logged
            // by this point.
            throw; // rethrow if no handler
        }
    }

    #region Disposing Part
        
    private bool _dispoising = false;

    /// <summary>
    /// The flag makes the hook run at most once; it is set even by a call with disposing false,
    /// which skips the hook.
    /// </summary>
    protected void Dispose(bool disposing)
    {
        if (!_dispoising)
        {
            if (disposing)
            {
                OnDispoising();
            }

            _dispoising = true;
        }
    }
        
    protected virtual void OnDispoising()
    {
    }

    void IDisposable.Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
        
    #endregion
}
