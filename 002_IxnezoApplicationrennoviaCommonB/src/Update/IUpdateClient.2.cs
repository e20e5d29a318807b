namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;

using System;
using System.Threading;
using System.Threading.Tasks;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Dtos;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Fetches the update manifest and downloads files.
/// </summary>
public interface IUpdateClient
{
    Task<IValueResult<UpdateManifestDto>> FetchManifestAsync(string manifestUrl, CancellationToken ct = default);
    /// <summary>
    /// progress receives long values; destinationPath is where the file is written.
    /// </summary>
    Task<IResult> DownloadFileAsync(Uri url, string destinationPath, IProgress<long> progress, CancellationToken ct = default);
}
