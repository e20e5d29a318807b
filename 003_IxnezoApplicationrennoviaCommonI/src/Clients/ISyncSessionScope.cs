using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Clients;

/// <summary>An open sync session; disposing it without a commit rolls it back.</summary>
public interface ISyncSessionScope : IAsyncDisposable
{
    long SessionId { get; }

    Task<IResult> CommitAsync(CancellationToken ct = default);

    Task<IResult> RollbackAsync(CancellationToken ct = default);
}
