/*
 * Network contract of the updater: it fetches a manifest from a URL string and downloads a file
 * from a Uri to a local path, reporting progress as long values.
 */
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Dtos;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;

public interface IUpdateClient
{
    Task<IValueResult<UpdateManifestDto>> FetchManifestAsync(string manifestUrl, CancellationToken ct = default);
    Task<IResult> DownloadFileAsync(Uri url, string destinationPath, IProgress<long> progress, CancellationToken ct = default);
}
