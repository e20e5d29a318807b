namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;

using System;
using System.Threading;
using System.Threading.Tasks;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Dtos;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// The steps are check, download, then apply; each step takes the previous step's result.
/// </summary>
public interface IUpdateService : IService
{
    UpdateStatus CurrentStatus { get; }
    event EventHandler<UpdateProgressEventArgs>? Progress;

    Task<IValueResult<UpdateInfoDto>> CheckForUpdateAsync(CancellationToken ct = default);
    Task<IValueResult<DownloadedPackageDto>> DownloadAsync(UpdateInfoDto info, CancellationToken ct = default);
    Task<IResult> ApplyAsync(DownloadedPackageDto package, CancellationToken ct = default);
}
