namespace CyneRix.Core.Settings.Models;

/// <summary>
/// Where installers are downloaded (CacheLocation, by default the temp folder) and where portable
/// apps are kept (by default the user's Downloads folder): both exist on a fresh machine.
/// </summary>
public class DownloadSettings
{
    public string CacheLocation { get; set; } = Path.GetTempPath();

    public string PortablesLocation { get; set; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");

    public bool IsKeepInstallers { get; set; }

    public bool UncompressPortableApps { get; set; } = true;
}
