/*
 * Contract for the session lifecycle. Start yields a session id that Commit, Rollback, Close and
 * CreateTransientState take. GetCurrentSession returns the current session, and CleanupAll acts on
 * all sessions at once.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services;

/// <summary>
/// Starts, commits, rolls back and closes sessions.
/// </summary>
public interface ITransientSessionService : IService, IDisposable
{
    ValueResult<SessionIdDto> Start();
    Result Commit(long sessionId);
    Result Rollback(long sessionId);
    Result Close(long sessionId);
    ValueResult<SessionIdDto> GetCurrentSession();
    ValueResult<SessionIdDto> CreateTransientState(long sessionId);
    Result CleanupAll();
}
