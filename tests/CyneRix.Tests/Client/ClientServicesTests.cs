using System.Formats.Tar;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Implementations;
using CyneRix.Core.Extensions;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace CyneRix.Tests.Client;

// The client services that talk to the catalog server (J6/J13, J14/J15, J40), export/import the app
// catalog (J34/J35) and unpack downloads (J14/J15); servers are loopback listeners started here and
// serve the files of stubs/CatalogServer/data.
public class ClientServicesTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    private readonly TestLogger logger = new();

    [Fact]
    public async Task CatalogIsFetchedWithTheConfiguredSecret()
    {
        using var server = new LoopbackServer(new() { ["/catalog.json"] = File.ReadAllBytes(ServerData("catalog.json")) });
        var configuration = new ConfigurationBuilder()
            .AddJsonStream(typeof(ApplicationService).Assembly.GetConfigStream())
            .AddInMemoryCollection(new Dictionary<string, string> { ["Catalog:Url"] = server.Url + "catalog.json" })
            .Build();

        var metadata = await new ApplicationService(configuration).GetApplicationMetadataAsync(configuration.GetSecret());

        Assert.Equal(["Sample Installer", "Sample Portable", "Sample Outdated"], metadata.AllApplications.Select(a => a.Name));
        Assert.Equal(ApplicationType.Portable, metadata.AllApplications[1].Type);
        Assert.Equal("local-catalog-secret", server.Headers.Single()["X-Catalog-Secret"]);
    }

    [Fact]
    public async Task InstallerIsNamedFromTheUrlAndDownloadedWithProgress()
    {
        var body = Enumerable.Range(0, 300_000).Select(i => (byte)i).ToArray();
        using var server = new LoopbackServer(new() { ["/files/setup.exe"] = body });
        var downloader = new ApplicationDownloader(logger);
        var progress = new ProgressLog();

        var path = await downloader.GetAppNameAsync(new DownloadArgs { DownloadUrl = server.Url + "files/setup.exe?channel=1", DownloadFolder = folder, NamePrefix = "-install", FallbackName = "Setup 1.0.exe" }, CancellationToken.None);
        var result = await downloader.DownloadAppAsync("Chk_Setup", server.Url + "files/setup.exe", path, progress, CancellationToken.None);

        Assert.Equal(Path.Combine(folder, "setup-install.exe"), result);
        Assert.Equal(body, File.ReadAllBytes(result));
        Assert.Equal(100, progress.Values.Last().Progress);
        Assert.Equal("0.3 MB", progress.Values.Last().FormattedDownloadedMb);
    }

    [Fact]
    public async Task UrlWithoutFileNameGetsTheFallbackName()
    {
        using var server = new LoopbackServer([]);

        var path = await new ApplicationDownloader(logger).GetAppNameAsync(new DownloadArgs { DownloadUrl = server.Url + "latest", DownloadFolder = folder, FallbackName = "Setup 1.0.exe" }, CancellationToken.None);

        Assert.Equal(Path.Combine(folder, "Setup 1.0.exe"), path);
    }

    [Fact]
    public async Task FailedDownloadLeavesNoFile()
    {
        using var server = new LoopbackServer([]);
        var path = Path.Combine(folder, "portable.zip");

        await Assert.ThrowsAsync<HttpRequestException>(() => new ApplicationDownloader(logger).DownloadPortableAppAsync("Chk_Portable", server.Url + "portable.zip", path, null, CancellationToken.None));

        Assert.False(File.Exists(path));
    }

    [Fact]
    public async Task ExportedCatalogIsImportedBack()
    {
        var service = new AppCatalogTransferService();
        var path = Path.Combine(folder, "catalog.json");
        var catalog = new AppCatalogInfo { Version = new Version(1, 0, 0, 0), Applications = [new ApplicationInfo { Name = "7-Zip", Vendor = "Igor Pavlov", Version = "23.01", IsPortable = true, IconUrl = "http://icons/7z.png" }] };

        await service.ExportAsync(path, catalog);
        var imported = await service.ImportAsync(path);

        Assert.Contains("\"Version\": \"1.0.0.0\"", File.ReadAllText(path));
        Assert.Equal(catalog.Version, imported.Version);
        var app = Assert.Single(imported.Applications);
        Assert.Equal(("7-Zip", "Igor Pavlov", "23.01", true, false, "http://icons/7z.png"), (app.Name, app.Vendor, app.Version, app.IsPortable, app.IsArm, app.IconUrl));
    }

    [Fact]
    public void PortableZipIsExtractedIntoItsFolder()
    {
        var zip = ServerData("apps/sample-portable-1.2.0.zip");
        var target = Path.Combine(folder, "sample-portable-1.2.0");

        new AppsUnpacker(null, logger).Uncompress("Chk_SamplePortable", "Sample Portable", zip, target);

        Assert.StartsWith("Sample Portable 1.2.0", File.ReadAllText(Path.Combine(target, "SamplePortable", "readme.txt")));
    }

    [Fact]
    public void ZippedInstallerIsUnpackedToItsExecutable()
    {
        var zip = Path.Combine(folder, "setup.zip");
        using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
        {
            archive.CreateEntry("readme.txt");
            archive.CreateEntry("setup.exe");
        }
        var appName = "Test " + Guid.NewGuid();
        var unpacker = new AppsUnpacker(null, logger);

        var result = unpacker.UnpackInstaller("Chk_Test", appName, zip);

        Assert.True(unpacker.IsInstallerPacked(zip));
        Assert.Equal(Path.Combine(Path.GetTempPath(), appName, "setup.exe"), result.Executable);
        Directory.Delete(result.RootFolder, true);
    }

    [Fact]
    public void TarredInstallerWithAFolderIsUnpackedToItsExecutable()
    {
        var tar = Path.Combine(folder, "setup.tar");
        using (var writer = new TarWriter(File.Create(tar), TarEntryFormat.Ustar))
        {
            writer.WriteEntry(new UstarTarEntry(TarEntryType.Directory, "docs/"));
            writer.WriteEntry(new UstarTarEntry(TarEntryType.RegularFile, "setup.exe") { DataStream = new MemoryStream([1, 2]) });
        }
        var appName = "Test " + Guid.NewGuid();

        var result = new AppsUnpacker(null, logger).UnpackInstaller("Chk_Test", appName, tar);

        Assert.Equal([1, 2], File.ReadAllBytes(result.Executable));
        Assert.True(Directory.Exists(Path.Combine(result.RootFolder, "docs")));
        Directory.Delete(result.RootFolder, true);
    }

    [Fact]
    public void BrokenPortableArchiveFailsTheExtraction()
    {
        var zip = Path.Combine(folder, "broken.zip");
        File.WriteAllText(zip, "not an archive");

        Assert.ThrowsAny<Exception>(() => new AppsUnpacker(null, logger).Uncompress("Chk_Broken", "Broken", zip, Path.Combine(folder, "broken")));
    }

    [Fact]
    public async Task UpdateManagerReadsTheReleaseInfo()
    {
        using var server = new LoopbackServer(new() { ["/updater.json"] = File.ReadAllBytes(ServerData("updater.json")) });
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["Updater:ConfigurationUrl"] = server.Url + "updater.json" }).Build();
        var updateManager = new UpdateManager(new ReleaseInfoProvider(), null, null, configuration, logger);

        await updateManager.InitializeAsync();

        Assert.True(updateManager.IsInitialized);
        Assert.Equal("5.4.5.0", updateManager.ReleaseInfo.PortableProductionVersion);
        Assert.Equal("http://localhost:5080/apps/CyneRix.ClientApp.exe", updateManager.ReleaseInfo.PortablePreviewUrl);
    }

    [Fact]
    public async Task UnreachableReleaseInfoLeavesUpdateManagerUninitialized()
    {
        using var server = new LoopbackServer([]);
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["Updater:ConfigurationUrl"] = server.Url + "updater.json" }).Build();
        var updateManager = new UpdateManager(new ReleaseInfoProvider(), null, null, configuration, logger);

        await updateManager.InitializeAsync();

        Assert.False(updateManager.IsInitialized);
        Assert.Equal("Failed to initialize update manager.", Assert.Single(logger.Errors));
    }

    public void Dispose() => Directory.Delete(folder, true);

    private static string ServerData(string file, [CallerFilePath] string source = "") =>
        Path.Combine(Path.GetDirectoryName(source)!, "..", "..", "..", "stubs", "CatalogServer", "data", file);

    // Serves the given paths on a free loopback port until disposed (404 for any other path) and
    // records the headers of each request.
    private sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener listener = new();

        public LoopbackServer(Dictionary<string, byte[]> files)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    Headers.Add(context.Request.Headers);
                    if (files.TryGetValue(context.Request.Url!.AbsolutePath, out var body))
                    {
                        context.Response.ContentLength64 = body.Length;
                        await context.Response.OutputStream.WriteAsync(body);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
            });
        }

        public string Url { get; }

        public List<System.Collections.Specialized.NameValueCollection> Headers { get; } = [];

        public void Dispose() => listener.Close();
    }

    private sealed class ProgressLog : IProgress<ProgressArgs>
    {
        public List<ProgressArgs> Values { get; } = [];

        public void Report(ProgressArgs value) => Values.Add(value);
    }

    private sealed class TestLogger : ILogger
    {
        public List<string> Errors { get; } = [];

        public void LogDebug(string message) { }

        public void LogInfo(string message) { }

        public void LogWarning(string message) { }

        public void LogError(string message, Exception exception = null) => Errors.Add(message);

        public void LogException(Exception exception) => Errors.Add(exception.Message);
    }
}
