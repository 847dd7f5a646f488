namespace CyneRix.Core.Settings.Models;

/// <summary>
/// What the technical settings put in front of log lines to tell machines apart.
/// </summary>
public enum LogPrefix
{
    None,
    MachineName,
    UserName
}
