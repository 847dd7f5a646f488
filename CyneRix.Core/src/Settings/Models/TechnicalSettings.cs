namespace CyneRix.Core.Settings.Models;

/// <summary>
/// Install, update and logging options. LogFilesLocation is the folder FileLogger writes to,
/// %ProgramData%\Northwind Labs\Logs by default.
/// </summary>
public class TechnicalSettings
{
    public static readonly string DefaultLogFilesLocation =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Northwind Labs", "Logs");

    public bool IsAutoUpdateOnOpen { get; set; }

    public bool IsAutoUpdateForAllApps { get; set; }

    public bool IsAutoAppsCloseBeforeUpdate { get; set; }

    public bool IsSilentInstall { get; set; }

    public bool IsRestorePointBeforeUpdate { get; set; }

    public bool IsInstallx32 { get; set; }

    public bool IsAutostart { get; set; }

    public bool IsVelverenAutoUpdate { get; set; } = true;

    public bool IsVelverenBeta { get; set; }

    public bool IsMachineNameToLogs { get; set; }

    public LogPrefix MachineLogPrefix { get; set; }

    public string LogFilesLocation { get; set; } = DefaultLogFilesLocation;
}
