using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyneRix.UpdaterApp.Services
{
    public interface IDownloadService
    {
        // Downloads url to path, reporting percent done (null while the size is unknown); returns path.
        Task<string> DownloadLatestVersionAsync(string path, string url, IProgress<double?> progress,
            CancellationToken cancellationToken);
    }
}
