/*
 * Contract that ties the update steps together. CheckForUpdateAsync yields the info that
 * DownloadAsync takes, and DownloadAsync returns the package that ApplyAsync takes, so the three
 * calls run in that order.
 */
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Dtos;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;

/// <summary>
/// Orchestrates discovery, download, verification and staging of application updates.
/// </summary>
public interface IUpdateService : IService, IDisposable
{
    /// <summary>
    /// Readable at any time, alongside the Progress event, to follow the workflow state.
    /// </summary>
    UpdateStatus CurrentStatus { get; }
    event EventHandler<UpdateProgressEventArgs>? Progress;

    Task<IValueResult<UpdateInfoDto>>     CheckForUpdateAsync(CancellationToken ct = default);
    Task<IValueResult<DownloadedPackageDto>> DownloadAsync(UpdateInfoDto info, CancellationToken ct = default);
    Task<IResult>                         ApplyAsync(DownloadedPackageDto package, CancellationToken ct = default);
}
