/*
 * Downloads the new client exe: streams the HTTP response into the target file and reports the
 * percent done after every block; a failed response throws.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace CyneRix.UpdaterApp.Services
{
    public class DownloadService : IDownloadService
    {
        private static readonly HttpClient client = new HttpClient();

        public async Task<string> DownloadLatestVersionAsync(string path, string url, IProgress<double?> progress,
            CancellationToken cancellationToken)
        {
            using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            response.EnsureSuccessStatusCode();

            var total = response.Content.Headers.ContentLength;
            using var source = await response.Content.ReadAsStreamAsync(cancellationToken);
            using var target = File.Create(path);

            var buffer = new byte[81920];
            long received = 0;
            int read;
            while ((read = await source.ReadAsync(buffer, cancellationToken)) > 0)
            {
                await target.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
                received += read;
                progress?.Report(total > 0 ? received * 100d / total : null);
            }

            return path;
        }
    }
}
