namespace CyneRix.Core.Models;

/// <summary>
/// One program that starts with Windows, as listed by the startup manager.
/// File is the program path followed by its arguments (without quotes); RegistryPath is the key
/// of a Run entry or a service, and for a scheduled task its path in the Task Scheduler library.
/// </summary>
public class StartupObject
{
    public string DisplayName { get; set; }

    public string File { get; set; }

    public string Publisher { get; set; }

    public StartupObjectType Type { get; set; }

    public StartupObjectState State { get; set; }

    /// <summary>
    /// "Auto" or "Disabled"; for a service its start mode as Windows reports it.
    /// </summary>
    public string StartMode { get; set; }

    public string RegistryPath { get; set; }
}
