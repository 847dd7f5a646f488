namespace CyneRix.Core.Settings.Models;

/// <summary>
/// Where the technical settings put the machine name in log lines, to tell machines apart.
/// </summary>
public enum LogPrefix
{
    Disabled,
    Prefix,
    Suffix
}
