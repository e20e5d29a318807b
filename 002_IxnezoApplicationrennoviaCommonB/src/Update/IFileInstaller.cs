/*
 * Contract for installing a downloaded update package asynchronously, reporting the outcome only
 * through a plain result.
 */
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Dtos;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;

public interface IFileInstaller
{
    Task<IResult> InstallAsync(DownloadedPackageDto package, CancellationToken ct = default);
}
