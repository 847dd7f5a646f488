using Microsoft.Extensions.Configuration;

namespace CyneRix.Core.Extensions;

/// <summary>
/// Reads the client configuration: key "Secret" is passed to the catalog service, key
/// "Updater:ConfigurationUrl" names the release-info JSON.
/// </summary>
public static class ConfigurationExtensions
{
    public static string GetSecret(this IConfiguration configuration) => configuration["Secret"];

    public static UpdaterConfig GetUpdaterConfig(this IConfiguration configuration) => new()
    {
        ConfigurationUrl = configuration["Updater:ConfigurationUrl"]
    };
}
