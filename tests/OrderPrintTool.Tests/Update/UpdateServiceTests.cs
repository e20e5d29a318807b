using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Dtos;
using Ixnezo.Application.rennovia.Common.Business.Services.Update;
using Ixnezo.Application.rennovia.Common.Data.Itfc;
using OrderPrintTool.Tests.Support;
using Xunit;

namespace OrderPrintTool.Tests.Update;

/// <summary>
/// The update job through UpdateService wired as 004's AddSelfUpdater wires it, against an in-memory
/// update server that serves a manifest and a zip signed with a key made here.
/// </summary>
public sealed class UpdateServiceTests : IDisposable
{
    private const string ManifestUrl = "http://updates.test/manifest.json";
    private const string PackageUrl = "http://updates.test/package.zip";

    private readonly string _dir = Directory.CreateTempSubdirectory("upd-test-").FullName;
    private readonly RSA _key = RSA.Create(2048);
    private readonly Dictionary<string, byte[]> _served = new();
    private readonly Options _options;
    private int _exitRequests;

    public UpdateServiceTests()
    {
        _options = new Options { StagingDir = Path.Combine(_dir, "staging"), PublicKeyPem = _key.ExportSubjectPublicKeyInfoPem() };
    }

    public void Dispose()
    {
        _key.Dispose();
        Directory.Delete(_dir, recursive: true);
    }

    [Fact]
    public async Task Check_AnOlderManifestVersionIsNotNewer()
    {
        Serve("0.0.1", MakeZip(), _key);

        var result = await CreateService(Path.Combine(_dir, "rennovia.Updater.exe")).CheckForUpdateAsync();

        Assert.True(result.IsSuccess);
        Assert.Equal((false, "0.0.1"), (result.Value!.IsNewer, result.Value.LatestVersion));
    }

    [Theory]
    [InlineData("changed byte", ErrorCodes.Update.HashMismatch)]
    [InlineData("wrong signature", ErrorCodes.Update.InvalidSignature)]
    [InlineData("no public key", ErrorCodes.Update.InvalidSignature)]
    public async Task Download_RejectsAndDeletesABadPackage(string fault, int code)
    {
        using var otherKey = RSA.Create(2048);
        Serve("999.0.0", MakeZip(), fault == "wrong signature" ? otherKey : _key);
        if (fault == "changed byte") _served[PackageUrl][10] ^= 0xFF;
        if (fault == "no public key") _options.PublicKeyPem = string.Empty;
        var service = CreateService(Path.Combine(_dir, "rennovia.Updater.exe"));

        var package = await service.DownloadAsync((await service.CheckForUpdateAsync()).Value!);

        Assert.False(package.IsSuccess);
        Assert.Equal(code, package.Errors.Single().Code);
        Assert.Empty(Directory.GetFiles(_options.StagingDir));
    }

    [Fact]
    public async Task CheckDownloadInstall_StartsTheUpdaterWithThePackageAndAsksTheAppToExit()
    {
        if (OperatingSystem.IsWindows()) return; // the stand-in updater below is a shell script
        // The installer is pointed at rennovia.Updater.exe; without it, it runs rennovia.Updater beside it.
        var argsFile = Path.Combine(_dir, "updater-args.txt");
        var updater = Path.Combine(_dir, "rennovia.Updater");
        File.WriteAllText(updater, $"#!/bin/sh\nprintf '%s\\n' \"$@\" > '{argsFile}.tmp' && mv '{argsFile}.tmp' '{argsFile}'\n");
        File.SetUnixFileMode(updater, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        var zip = MakeZip();
        Serve("999.0.0", zip, _key);
        var service = CreateService(updater + ".exe");
        var check = (await service.CheckForUpdateAsync()).Value!;
        Assert.True(check.IsNewer);
        var package = (await service.DownloadAsync(check)).Value!;
        Assert.Equal(zip, File.ReadAllBytes(package.ZipPath));

        var result = await service.ApplyAsync(package);

        Assert.True(result.IsSuccess);
        Assert.Equal(1, _exitRequests);
        await TestConfig.Until(() => File.Exists(argsFile));
        Assert.Equal(
            new[] { package.ZipPath, _dir, Path.Combine(_dir, "App.exe"), Environment.ProcessId.ToString() },
            File.ReadAllLines(argsFile));
    }

    private UpdateService CreateService(string updaterExe) => new(
        new UpdateClient(new HttpClient(new Server(_served))),
        new Sha256FileVerifier(),
        new ZipFileInstaller(
            installRoot: _dir,
            appHostExe: Path.Combine(_dir, "App.exe"),
            updaterExe: updaterExe,
            shutdownHost: () => _exitRequests++),
        _options);

    private static byte[] MakeZip()
    {
        using var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
        using (var w = new StreamWriter(zip.CreateEntry("App.txt").Open()))
            w.Write("new version of the app");
        return ms.ToArray();
    }

    /// <summary>Serves the zip and a manifest for it, signed as the verifier checks: RSA-PSS/SHA-256 over the hash bytes.</summary>
    private void Serve(string version, byte[] zip, RSA signer)
    {
        var hash = SHA256.HashData(zip);
        var platform = new UpdatePlatformDto
        {
            Url = PackageUrl,
            Sha256 = Convert.ToHexString(hash).ToLowerInvariant(),
            Size = zip.Length,
            Signature = Convert.ToBase64String(signer.SignData(hash, HashAlgorithmName.SHA256, RSASignaturePadding.Pss)),
        };
        var rid = (OperatingSystem.IsWindows() ? "win-" : OperatingSystem.IsLinux() ? "linux-" : "osx-")
                  + System.Runtime.InteropServices.RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();
        var manifest = new UpdateManifestDto { Latest = { Version = version, Platforms = { [rid] = platform } } };
        _served[ManifestUrl] = JsonSerializer.SerializeToUtf8Bytes(manifest);
        _served[PackageUrl] = zip;
    }

    private sealed class Server(Dictionary<string, byte[]> served) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct) =>
            Task.FromResult(served.TryGetValue(request.RequestUri!.ToString(), out var body)
                ? new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(body) }
                : new HttpResponseMessage(HttpStatusCode.NotFound));
    }

    private sealed class Options : IUpdateOptions
    {
        public bool Enabled => true;
        public string ManifestUrl => UpdateServiceTests.ManifestUrl;
        public bool CheckOnStartup => false;
        public int CheckIntervalHours => 0;
        public bool AutoDownload => false;
        public bool AutoInstall => false;
        public string PublicKeyPem { get; set; } = string.Empty;
        public int HttpTimeoutSeconds => 60;
        public string StagingDir { get; set; } = string.Empty;
        public IReadOnlyList<string> SkippedVersions => [];
    }
}
