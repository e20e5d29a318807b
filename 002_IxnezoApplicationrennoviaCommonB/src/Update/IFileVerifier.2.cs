namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;

using System.Threading;
using System.Threading.Tasks;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// The check takes both an expected SHA-256 hash and a base64 signature checked against a PEM
/// public key.
/// </summary>
public interface IFileVerifier
{
    Task<IResult> VerifyAsync(string filePath, string expectedSha256, string base64Signature, string publicKeyPem, CancellationToken ct = default);
}
