/*
 * Downloads installers and portable apps over HTTP. GetAppNameAsync decides the cache path of an
 * installer (file name from the response, else from the URL, else the fallback name, with the
 * whitelist's name prefix put before the extension); the two download methods write the response to
 * a file while reporting ProgressArgs (percent and downloaded MB) and honour cancellation. A partly
 * written file is deleted, so it is never taken for a cached installer.
 */
using System.IO;
using System.Net.Http;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Services.Interfaces;

namespace CyneRix.ClientApp.Services.Implementations;

public class ApplicationDownloader : IApplicationDownloader
{
    private const int BufferSize = 81920;
    private static readonly HttpClient HttpClient = new();

    private readonly ILogger logger;

    public ApplicationDownloader(ILogger logger)
    {
        this.logger = logger;
    }

    public async Task<string> GetAppNameAsync(DownloadArgs args, CancellationToken cancellationToken)
    {
        using var response = await HttpClient.GetAsync(args.DownloadUrl, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        var disposition = response.Content.Headers.ContentDisposition;
        var fileName = (disposition?.FileNameStar ?? disposition?.FileName)?.Trim('"');
        if (string.IsNullOrWhiteSpace(fileName))
        {
            fileName = new[] { response.RequestMessage?.RequestUri?.AbsoluteUri, args.DownloadUrl }
                       .Where(url => !string.IsNullOrEmpty(url))
                       .Select(url => url.GetFileNameFromUrl())
                       .FirstOrDefault(Path.HasExtension) ?? args.FallbackName;
        }

        if (!string.IsNullOrEmpty(args.NamePrefix))
        {
            fileName = Path.GetFileNameWithoutExtension(fileName) + args.NamePrefix + Path.GetExtension(fileName);
        }

        return Path.Combine(args.DownloadFolder, fileName);
    }

    public Task<string> DownloadAppAsync(string velverenName, string url, string fileName, IProgress<ProgressArgs> progress, CancellationToken cancellationToken)
        => DownloadAsync(velverenName, url, fileName, progress, cancellationToken);

    public Task<string> DownloadPortableAppAsync(string velverenName, string url, string filePath, IProgress<ProgressArgs> progress, CancellationToken cancellationToken)
        => DownloadAsync(velverenName, url, filePath, progress, cancellationToken);

    private async Task<string> DownloadAsync(string velverenName, string url, string filePath, IProgress<ProgressArgs> progress, CancellationToken cancellationToken)
    {
        logger.LogDebug($"[{velverenName}]: Downloading '{url}' to '{filePath}'.");
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath))!);
        try
        {
            using var response = await HttpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            response.EnsureSuccessStatusCode();
            var total = response.Content.Headers.ContentLength;
            await using var source = await response.Content.ReadAsStreamAsync(cancellationToken);
            await using (var target = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, BufferSize, true))
            {
                var buffer = new byte[BufferSize];
                long downloaded = 0;
                int read;
                while ((read = await source.ReadAsync(buffer, cancellationToken)) > 0)
                {
                    await target.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
                    downloaded += read;
                    progress?.Report(new ProgressArgs
                    {
                        Progress = total > 0 ? downloaded * 100d / total : null,
                        FormattedDownloadedMb = $"{downloaded / 1048576d:F1} MB"
                    });
                }
            }

            return filePath;
        }
        catch
        {
            File.Delete(filePath);
            throw;
        }
    }
}
