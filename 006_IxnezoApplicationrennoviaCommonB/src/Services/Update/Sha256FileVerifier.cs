using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;
using Ixnezo.Application.rennovia.Common.Data.Itfc;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;

namespace Ixnezo.Application.rennovia.Common.Business.Services.Update
{
    /// <summary>
    /// Checks a downloaded package in two stages, hash first and then signature, and reports the
    /// first failure as a result instead of throwing.
    /// </summary>
    public class Sha256FileVerifier : IFileVerifier
    {
        public async Task<IResult> VerifyAsync(
            string filePath,
            string expectedSha256,
            string base64Signature,
            string publicKeyPem,
            CancellationToken ct = default)
        {
            if (!File.Exists(filePath))
                return Result.Failure(new FileNotFoundException($"File not found: {filePath}", filePath));

            byte[] hash;
            await using (var fs = File.OpenRead(filePath))
            using (var sha = SHA256.Create())
            {
                // The hash is computed once and reused below as the signed data, so the signature
                // covers the digest bytes rather than the file stream.
                hash = await sha.ComputeHashAsync(fs, ct).ConfigureAwait(false);
            }

            var actualHex = Convert.ToHexString(hash);
            // Hex from Convert.ToHexString is uppercase; the comparison ignores case so a
            // lowercase manifest hash still matches.
            if (!string.Equals(actualHex, expectedSha256, StringComparison.OrdinalIgnoreCase))
                return Result.Failure(new CodeException(ErrorCodes.Update.HashMismatch,
                    $"SHA-256 mismatch. Expected {expectedSha256}, but file hashed to {actualHex}"));

            byte[] signature;
            try { signature = Convert.FromBase64String(base64Signature); }
            catch (Exception ex) { return Result.Failure(new CodeException(ErrorCodes.Update.InvalidSignature, $"Signature decode failed: {ex.Message}")); }

            using var rsa = RSA.Create();
            try { rsa.ImportFromPem(publicKeyPem); }
            catch (Exception ex) { return Result.Failure(new CodeException(ErrorCodes.Update.InvalidSignature, $"Public key decode failed: {ex.Message}")); }

            // Signer and verifier must both use SHA-256 with PSS padding; a key or signature made
            // with PKCS#1 v1.5 padding fails here.
            var ok = rsa.VerifyData(hash, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);
            return ok
                ? Result.Ok
                : Result.Failure(new CodeException(ErrorCodes.Update.InvalidSignature, "Signature verification FAILED. Update rejected."));
        }
    }
}
