namespace CyneRix.Core.Models;

/// <summary>
/// The release-info JSON (updater.json): latest portable client version and download URL for the
/// Production and the Preview channel.
/// </summary>
public class ReleaseInfo
{
    public string PortableProductionVersion { get; set; }

    public string PortableProductionUrl { get; set; }

    public string PortablePreviewVersion { get; set; }

    public string PortablePreviewUrl { get; set; }
}
