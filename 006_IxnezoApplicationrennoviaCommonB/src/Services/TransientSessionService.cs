using Ixnezo.Application.rennovia.Common.Data.Itfc;
using Microsoft.Extensions.Logging;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services;
using Ixnezo.Application.rennovia.Common.Data.Context;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Entities.Base;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Business.Services;

public class TransientSessionService : BaseService, ITransientSessionService
{
    private readonly RennoViaDbContext _context;
    /// <summary>
    /// This is the session most recently started by this instance. It is cleared when that session
    /// is committed, rolled back or closed, and by CleanupAll. It only ever reflects what this one
    /// object saw.
    /// </summary>
    private long? _currentSessionId;

    public TransientSessionService(
        ILogger<TransientSessionService> logger,
        RennoViaDbContext context,
        IMapper mapper,
        IOption option) : base(logger, mapper, option)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public ValueResult<SessionIdDto> Start()
    {
        return Operation(() =>
        {
            Logger.LogInformation("Starting new transient session");

            try
            {
                var session = new SyncSession
                {
                    Created = DateTime.Now,
                    Status = SyncStatus.Running,
                    SyncType = SyncType.Transient,
                    SyncDirection = SyncDirection.ToProd
                };

                _context.SyncSessions.Add(session);
                // Saving here makes the database assign session.Id before it is stored and
                // returned.
                _context.SaveChanges();

                _currentSessionId = session.Id;

                Logger.LogInformation($"Transient session started with ID: {session.Id}");

                return ValueResult<SessionIdDto>.Success(new SessionIdDto(session.Id));
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to start transient session");
                // Code 3000 is shared with the failure in CreateTransientState.
                throw new CodeException(ErrorCodes.TransientSession.StartFailed, "Failed to start transient session", ex);
            }
        }, nameof(Start));
    }

    public Result Commit(long sessionId)
    {
        return Operation(() =>
        {
            Logger.LogInformation($"Committing transient session: {sessionId}");

            try
            {
                var session = _context.SyncSessions.FirstOrDefault(s => s.Id == sessionId);
                if (session == null)
                {
                    throw new CodeException(ErrorCodes.TransientSession.SessionNotFound, $"Transient session {sessionId} not found", sessionId.ToString());
                }

                if (session.SyncType != SyncType.Transient)
                {
                    throw new CodeException(ErrorCodes.TransientSession.InvalidSessionType, $"Session {sessionId} is not a transient type", sessionId.ToString());
                }

                // The ids are pulled into a list so that the entity queries can match rows with
                // Contains on SyncStateId.
                var transientStateIds = _context.SyncStates
                    .Where(s => s.SessionId == sessionId)
                    .Select(s => s.Id)
                    .ToList();

                // With no states there are no entities to promote, and the session is still marked
                // Completed.
                if (transientStateIds.Any())
                {
                    PromoteTransientEntities(transientStateIds);

                    var transientStates = _context.SyncStates
                        .Where(s => s.SessionId == sessionId);
                    _context.SyncStates.RemoveRange(transientStates);
                }

                // The status change, the promoted rows and the removed states are all written by
                // this one SaveChanges call.
                session.Status = SyncStatus.Completed;
                _context.SaveChanges();

                if (_currentSessionId == sessionId)
                {
                    _currentSessionId = null;
                }

                Logger.LogInformation($"Transient session {sessionId} committed successfully");

                return new Result();
            }
            catch (CodeException)
            {
                // A CodeException is rethrown unchanged so that not-found (3001) and wrong-type
                // (3005) reach the caller instead of being wrapped as 3002.
                throw;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, $"Failed to commit transient session: {sessionId}");
                throw new CodeException(ErrorCodes.TransientSession.CommitFailed, $"Failed to commit transient session {sessionId}", ex);
            }
        }, nameof(Commit));
    }

    public Result Rollback(long sessionId)
    {
        return Operation(() =>
        {
            Logger.LogInformation($"Rolling back transient session: {sessionId}");

            try
            {
                var session = _context.SyncSessions.FirstOrDefault(s => s.Id == sessionId);
                if (session == null)
                {
                    throw new CodeException(ErrorCodes.TransientSession.SessionNotFound, $"Transient session {sessionId} not found", sessionId.ToString());
                }

                if (session.SyncType != SyncType.Transient)
                {
                    throw new CodeException(ErrorCodes.TransientSession.InvalidSessionType, $"Session {sessionId} is not a transient type", sessionId.ToString());
                }

                // Find all transient states for this session
                var transientStateIds = _context.SyncStates
                    .Where(s => s.SessionId == sessionId)
                    .Select(s => s.Id)
                    .ToList();

                if (transientStateIds.Any())
                {
                    RollbackTransientEntities(transientStateIds);

                    var transientStates = _context.SyncStates
                        .Where(s => s.SessionId == sessionId);
                    _context.SyncStates.RemoveRange(transientStates);
                }

                // A rolled-back session stays in the table with status Failed and a fixed message.
                // It is deleted only by Close or CleanupAll.
                session.Status = SyncStatus.Failed;
                session.ErrorMessage = "Session rolled back";
                _context.SaveChanges();

                if (_currentSessionId == sessionId)
                {
                    _currentSessionId = null;
                }

                Logger.LogInformation($"Transient session {sessionId} rolled back successfully");

                return new Result();
            }
            catch (CodeException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, $"Failed to rollback transient session: {sessionId}");
                throw new CodeException(ErrorCodes.TransientSession.RollbackFailed, $"Failed to rollback transient session {sessionId}", ex);
            }
        }, nameof(Rollback));
    }

    /// <summary>
    /// Close does not check SyncType and does not touch entity rows. Entities still linked to this
    /// session's states keep their SyncStateId after the states are deleted.
    /// </summary>
    public Result Close(long sessionId)
    {
        return Operation(() =>
        {
            Logger.LogInformation($"Closing transient session: {sessionId}");

            try
            {
                var session = _context.SyncSessions.FirstOrDefault(s => s.Id == sessionId);
                if (session == null)
                {
                    throw new CodeException(ErrorCodes.TransientSession.SessionNotFound, $"Transient session {sessionId} not found", sessionId.ToString());
                }

                // Delete any remaining transient states
                var transientStates = _context.SyncStates
                    .Where(s => s.SessionId == sessionId);
                _context.SyncStates.RemoveRange(transientStates);

                // Delete session
                _context.SyncSessions.Remove(session);
                _context.SaveChanges();

                if (_currentSessionId == sessionId)
                {
                    _currentSessionId = null;
                }

                Logger.LogInformation($"Transient session {sessionId} closed successfully");

                return new Result();
            }
            catch (CodeException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, $"Failed to close transient session: {sessionId}");
                throw new CodeException(ErrorCodes.TransientSession.CloseFailed, $"Failed to close transient session {sessionId}", ex);
            }
        }, nameof(Close));
    }

    public ValueResult<SessionIdDto> GetCurrentSession()
    {
        return Operation(() =>
        {
            if (_currentSessionId.HasValue)
            {
                return ValueResult<SessionIdDto>.Success(new SessionIdDto(_currentSessionId.Value));
            }

            // This reuses the not-found code 3001 when no session has been started, or after the
            // current one has ended.
            throw new CodeException(ErrorCodes.TransientSession.SessionNotFound, "No current transient session");
        }, nameof(GetCurrentSession));
    }

    /// <summary>
    /// Every change made in a session is tagged with the id of one of these states. Commit and
    /// rollback find those changes only through states whose SessionId matches.
    /// </summary>
    public ValueResult<SessionIdDto> CreateTransientState(long sessionId)
    {
        return Operation(() =>
        {
            Logger.LogDebug($"Creating transient state for session: {sessionId}");

            try
            {
                var session = _context.SyncSessions.FirstOrDefault(s => s.Id == sessionId);
                if (session == null)
                {
                    throw new CodeException(ErrorCodes.TransientSession.SessionNotFound, $"Transient session {sessionId} not found", sessionId.ToString());
                }

                if (session.SyncType != SyncType.Transient)
                {
                    throw new CodeException(ErrorCodes.TransientSession.InvalidSessionType, $"Session {sessionId} is not a transient type", sessionId.ToString());
                }

                var state = new SyncState
                {
                    SessionId = sessionId,
                    Created = DateTime.Now,
                    Status = SyncStatus.Running
                };

                _context.SyncStates.Add(state);
                _context.SaveChanges();

                Logger.LogDebug($"Transient state created with ID: {state.Id}");

                // The returned id is a state id, although it is wrapped in SessionIdDto.
                return ValueResult<SessionIdDto>.Success(new SessionIdDto(state.Id));
            }
            catch (CodeException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, $"Failed to create transient state for session: {sessionId}");
                throw new CodeException(ErrorCodes.TransientSession.StartFailed, "Failed to create transient state", ex);
            }
        }, nameof(CreateTransientState));
    }

    /// <summary>
    /// Keeps a session's changes by setting SyncStateId to 0 on every tracked row of the seven
    /// entity sets. Rows flagged Deleted keep the flag, so deletions made in the session stay
    /// deleted. Saving is left to Commit.
    /// </summary>
    private void PromoteTransientEntities(List<long> transientStateIds)
    {
        // The query runs lazily inside the foreach. Only the entity is changed in the loop, not
        // the set, so enumerating it directly is allowed here.
        var products = _context.Products.Where(e => transientStateIds.Contains(e.SyncStateId));
        foreach (var entity in products)
        {
            entity.SyncStateId = 0;
            _context.Entry(entity).State = EntityState.Modified;
        }

        var productCategories = _context.ProductCategories.Where(e => transientStateIds.Contains(e.SyncStateId));
        foreach (var entity in productCategories)
        {
            entity.SyncStateId = 0;
            _context.Entry(entity).State = EntityState.Modified;
        }

        var medias = _context.Medias.Where(e => transientStateIds.Contains(e.SyncStateId));
        foreach (var entity in medias)
        {
            entity.SyncStateId = 0;
            _context.Entry(entity).State = EntityState.Modified;
        }

        var mediaCategories = _context.MediaCategories.Where(e => transientStateIds.Contains(e.SyncStateId));
        foreach (var entity in mediaCategories)
        {
            entity.SyncStateId = 0;
            _context.Entry(entity).State = EntityState.Modified;
        }

        var globalProperties = _context.GlobalProperties.Where(e => transientStateIds.Contains(e.SyncStateId));
        foreach (var entity in globalProperties)
        {
            entity.SyncStateId = 0;
            _context.Entry(entity).State = EntityState.Modified;
        }

        var orders = _context.Orders.Where(e => transientStateIds.Contains(e.SyncStateId));
        foreach (var entity in orders)
        {
            entity.SyncStateId = 0;
            _context.Entry(entity).State = EntityState.Modified;
        }

        var orderItems = _context.OrderItems.Where(e => transientStateIds.Contains(e.SyncStateId));
        foreach (var entity in orderItems)
        {
            entity.SyncStateId = 0;
            _context.Entry(entity).State = EntityState.Modified;
        }
    }

    private void RollbackTransientEntities(List<long> transientStateIds)
    {
        // The order of these calls has no effect on the result. Removals and restores are only
        // staged and are written together by a single SaveChanges in the caller.
        RollbackEntitySet(_context.Products, transientStateIds);
        RollbackEntitySet(_context.ProductCategories, transientStateIds);
        RollbackEntitySet(_context.Medias, transientStateIds);
        RollbackEntitySet(_context.MediaCategories, transientStateIds);
        RollbackEntitySet(_context.GlobalProperties, transientStateIds);
        RollbackEntitySet(_context.Orders, transientStateIds);
        RollbackEntitySet(_context.OrderItems, transientStateIds);
    }

    /// <summary>
    /// Undoes one entity set for a rollback. A row that is not flagged Deleted was created under
    /// the session and is removed. A row flagged Deleted existed before and is restored: the flag
    /// is cleared and the row is detached from the session. Nothing is saved here; the caller's
    /// SaveChanges applies it.
    /// </summary>
    private void RollbackEntitySet<TEntity>(DbSet<TEntity> dbSet, List<long> transientStateIds) where TEntity : SyncedEntity
    {
        // The query is materialised with ToList before the loop because dbSet.Remove changes the
        // set while it is being walked.
        var entities = dbSet.Where(e => transientStateIds.Contains(e.SyncStateId)).ToList();
        foreach (var entity in entities)
        {
            // A row that was newly created and then deleted in the same session still carries the
            // flag, so it is restored rather than removed.
            if (!entity.Deleted)
            {
                dbSet.Remove(entity);
            }
            else
            {
                entity.Deleted = false;
                // A SyncStateId of 0 marks a row that belongs to no session. Promotion sets the
                // same value.
                entity.SyncStateId = 0;
                _context.Entry(entity).State = EntityState.Modified;
            }
        }
    }

    /// <summary>
    /// Rolls back and deletes every transient session in the table, including ones started by other
    /// instances.
    /// </summary>
    public Result CleanupAll()
    {
        return Operation(() =>
        {
            Logger.LogInformation("Cleaning up all transient sessions");

            try
            {
                // Find all transient sessions (identified by SyncType.Transient)
                var transientSessions = _context.SyncSessions
                    .Where(s => s.SyncType == SyncType.Transient)
                    .ToList();

                if (!transientSessions.Any())
                {
                    Logger.LogInformation("No transient sessions to cleanup");
                    return new Result();
                }

                Logger.LogInformation($"Found {transientSessions.Count} transient session(s) to cleanup");

                // A failure on one session is logged and skipped so that the other sessions are
                // still processed. Any changes already staged for the failed session are still
                // written by the final SaveChanges.
                foreach (var session in transientSessions)
                {
                    try
                    {
                        // Get all transient states for this session
                        var transientStateIds = _context.SyncStates
                            .Where(s => s.SessionId == session.Id)
                            .Select(s => s.Id)
                            .ToList();

                        if (transientStateIds.Any())
                        {
                            // Rollback any transient entity changes
                            RollbackTransientEntities(transientStateIds);

                            // Remove sync states
                            var transientStates = _context.SyncStates
                                .Where(s => s.SessionId == session.Id);
                            _context.SyncStates.RemoveRange(transientStates);
                        }

                        // Remove the session itself
                        _context.SyncSessions.Remove(session);

                        Logger.LogDebug($"Cleaned up transient session {session.Id}");
                    }
                    catch (Exception ex)
                    {
                        Logger.LogWarning(ex, $"Failed to cleanup transient session {session.Id}, continuing with others");
                    }
                }

                // All removals are written in one call at the end. If this call fails, nothing is
                // saved and the error is reported as 3006.
                _context.SaveChanges();
                // This is cleared without condition, because every transient session has just been
                // removed.
                _currentSessionId = null;

                Logger.LogInformation("All transient sessions cleaned up successfully");

                return new Result();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to cleanup transient sessions");
                throw new CodeException(ErrorCodes.TransientSession.CleanupFailed, "Failed to cleanup transient sessions", ex);
            }
        }, nameof(CleanupAll));
    }
}
