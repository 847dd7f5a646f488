namespace CyneRix.Core.Extensions;

/// <summary>
/// The "Updater" section of the client configuration: ConfigurationUrl is where the release-info
/// JSON is downloaded from.
/// </summary>
public class UpdaterConfig
{
    public string ConfigurationUrl { get; set; }
}
