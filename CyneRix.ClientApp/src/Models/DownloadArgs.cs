/*
 * What the downloader needs to name and place an installer: the URL, the cache folder, the app's
 * names and version, a prefix some installers need in their file name, and the name to use when
 * neither the server nor the URL gives one.
 */
namespace CyneRix.ClientApp.Models;

public class DownloadArgs
{
    public string AppName { get; set; }

    public string AppVersion { get; set; }

    public string VelverenName { get; set; }

    public string DownloadUrl { get; set; }

    public string DownloadFolder { get; set; }

    public string FallbackName { get; set; }

    public string NamePrefix { get; set; }
}
