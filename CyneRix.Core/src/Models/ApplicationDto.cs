namespace CyneRix.Core.Models;

/// <summary>
/// One entry of the online app catalog. InstallArgs writes '*' for '"'; ProcessKeys is a
/// comma-separated list of the process names to close before an update; VelverenInternalName
/// names the app's per-app flags in the registry.
/// </summary>
public class ApplicationDto
{
    public string Name { get; set; }

    public string Vendor { get; set; }

    public string Version { get; set; }

    public string Category { get; set; }

    public ApplicationType Type { get; set; }

    public string InstallUrl { get; set; }

    public string InstallArgs { get; set; }

    public string IconUrl { get; set; }

    public string AboutUrl { get; set; }

    public bool IsArm { get; set; }

    public string ProcessKeys { get; set; }

    public string VelverenInternalName { get; set; }
}
