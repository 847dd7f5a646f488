namespace CyneRix.Core.Models;

/// <summary>
/// Where a startup item comes from; the order is the order of the startup list.
/// </summary>
public enum StartupObjectType
{
    /// <summary>A value of a Run registry key.</summary>
    Application,

    /// <summary>A file in the user's or the common Startup folder.</summary>
    Startup,

    /// <summary>A scheduled task started at logon or at boot.</summary>
    Task,

    /// <summary>A Windows service that starts automatically or has been disabled.</summary>
    Service
}
