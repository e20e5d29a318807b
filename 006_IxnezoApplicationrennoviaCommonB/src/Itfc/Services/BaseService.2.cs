using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Microsoft.Extensions.Logging;
using System.Runtime.CompilerServices;
using AutoMapper;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services;

public abstract class BaseService : IDisposable
{
    private bool _dispoising;

    protected ILogger Logger { get; }
    protected IOption Option { get; }
    protected IMapper Mapper { get; }

    public BaseService(ILogger logger, IMapper mapper, IOption option)
    {
        Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        Option = option ?? throw new ArgumentNullException(nameof(option));
    }

    /// <summary>
    /// Runs the operation and turns an exception into a failed result of type TResult. A public
    /// static Failure(CodeException) or Failure(Exception) on TResult is used if it exists;
    /// otherwise the plain Result type is handled directly; any other type rethrows.
    /// </summary>
    protected TResult Operation<TResult>(Func<TResult> operation, [CallerMemberName] string callerName = "unknown")
        where TResult : Data.Itfc.Dtos.General.IResult
    {
        try
        {
            return operation();
        }
        catch (Exception ex)
        {
            var message = ex.Message;
            if (ex.InnerException is not null) message += " Inner: " + ex.InnerException.Message;

            Logger.LogError(ex, "Error during '" + callerName + "' operation: " + message);

            var resultType = typeof(TResult);
            var exType = ex is Data.Itfc.Exceptions.CodeException
                ? typeof(Data.Itfc.Exceptions.CodeException)
                : typeof(Exception);

            // Only an exact parameter match is found, so a CodeException looks only for a
            // Failure(CodeException) overload, not for Failure(Exception).
            var factory = resultType.GetMethod("Failure", [exType]);
            if (factory is not null && factory.IsStatic)
            {
                // Invoke runs the factory by reflection, so if the factory itself throws, that
                // error comes wrapped in a TargetInvocationException.
                return (TResult)factory.Invoke(null, [ex]);
            }

            if (resultType == typeof(Data.Itfc.Dtos.General.Result))
            {
                return ex is Data.Itfc.Exceptions.CodeException cex
                    ? (TResult)(object)Data.Itfc.Dtos.General.Result.Failure(cex)
                    : (TResult)(object)Data.Itfc.Dtos.General.Result.Failure(ex);
            }

            throw;
        }
    }

    protected void Dispose(bool disposing)
    {
        // Guards against running OnDispoising more than once when Dispose is called repeatedly.
        if (!_dispoising)
        {
            if (disposing)
            {
                OnDispoising();
            }

            _dispoising = true;
        }
    }


    /// <summary>
    /// Subclasses override this to release resources; it runs only on the explicit Dispose path.
    /// </summary>
    protected virtual void OnDispoising() { }
    void IDisposable.Dispose() { Dispose(true); GC.SuppressFinalize(this); }
}
