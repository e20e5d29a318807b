namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services;

using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;


/// <summary>
/// Work sessions are addressed by a long id; Start and GetCurrentSession return it wrapped in
/// SessionIdDto.
/// </summary>
public interface ITransientSessionService : IService
{
    public ValueResult<SessionIdDto> Start();
    public Result Commit(long sessionId);
    public Result Rollback(long sessionId);
    public Result Close(long sessionId);
    public ValueResult<SessionIdDto> GetCurrentSession();
    /// <summary>
    /// Takes the id of an existing session and returns a SessionIdDto.
    /// </summary>
    public ValueResult<SessionIdDto> CreateTransientState(long sessionId);
    // Cierra TODAS las sesiones activas. Para tareas batch huérfanas: si una tarea muere a
    // medias deja una transacción abierta y, mientras siga abierta, el motor de datos no puede
    // vaciar sesiones vacías y los batches posteriores se lían. Al inicio de un batch no puede
    // haber sesiones suyas vivas (procesa de una en una), así que limpiar todas es seguro.
    public Result CleanupAll();
}
