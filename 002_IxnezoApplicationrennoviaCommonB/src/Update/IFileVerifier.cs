/*
 * Asynchronous contract for checking an update file, reporting the outcome through a plain result.
 * Its key is a string like IUpdateOptions.PublicKeyPem, which is nullable, so callers must resolve
 * that value first.
 */
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;

public interface IFileVerifier
{
    /// <summary>
    /// Verify that <paramref name="filePath"/> SHA-256-hashes to <paramref name="expectedSha256"/>
    /// and its signature <paramref name="base64Signature"/> matches <paramref name="publicKeyPem"/>.
    /// </summary>
    Task<IResult> VerifyAsync(
        string filePath,
        string expectedSha256,
        string base64Signature,
        string publicKeyPem,
        CancellationToken ct = default);
}
