using System;
using System.Threading;
using System.Threading.Tasks;
using CyneRix.ClientApp.Models;

namespace CyneRix.ClientApp.Services.Interfaces
{
    /// <summary>
    /// Names and downloads installers and portable apps, reporting progress.
    /// </summary>
    public interface IApplicationDownloader
    {
        Task<string> GetAppNameAsync(DownloadArgs args, CancellationToken cancellationToken);
        Task<string> DownloadAppAsync(string velverenName, string url, string fileName, IProgress<ProgressArgs> progress, CancellationToken cancellationToken);
        Task<string> DownloadPortableAppAsync(string velverenName, string url, string filePath, IProgress<ProgressArgs> progress, CancellationToken cancellationToken);
    }
}
