namespace CyneRix.Core.Settings.Models;

/// <summary>
/// Options of the older logging page: logging on or off, machine name in the log and the log
/// folder.
/// </summary>
public class LoggingSettings
{
    public bool IsLogsEnabled { get; set; } = true;

    public bool IsMachineNameToLogs { get; set; }

    public string LogFilesLocation { get; set; } = TechnicalSettings.DefaultLogFilesLocation;
}
