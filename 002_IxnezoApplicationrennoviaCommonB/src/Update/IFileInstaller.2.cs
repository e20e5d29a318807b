namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;

using System.Threading;
using System.Threading.Tasks;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Dtos;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Takes a package already downloaded by the update service.
/// </summary>
public interface IFileInstaller
{
    /// <summary>
    /// Returns a plain IResult with no value.
    /// </summary>
    Task<IResult> InstallAsync(DownloadedPackageDto package, CancellationToken ct = default);
}
