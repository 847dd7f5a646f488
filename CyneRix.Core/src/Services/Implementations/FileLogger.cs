/*
 * Writes the program's log: every call appends one time-stamped line with its level to the file
 * of the day (yyyy-MM-dd.log) in the log folder, %ProgramData%\Northwind Labs\Logs unless another
 * folder is given. Given the settings manager, it writes to the technical settings' log folder and
 * puts the machine name before or after each message as their log prefix asks, both read for each
 * line, so a change in the settings reaches every logger at once.
 */
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using CyneRix.Core.Settings.Models;

namespace CyneRix.Core.Services.Implementations
{
    public class FileLogger : ILogger
    {
        private static readonly object sync = new object();
        private readonly string folder;
        private readonly ISettingsManager settingsManager;

        public FileLogger()
            : this(TechnicalSettings.DefaultLogFilesLocation)
        {
        }

        public FileLogger(ISettingsManager settingsManager)
        {
            this.settingsManager = settingsManager;
        }

        public FileLogger(string folder)
        {
            this.folder = folder;
        }

        public void LogDebug(string message) => Write("DEBUG", message);

        public void LogInfo(string message) => Write("INFO", message);

        public void LogWarning(string message) => Write("WARNING", message);

        public void LogError(string message, Exception exception = null) =>
            Write("ERROR", exception == null ? message : message + Environment.NewLine + exception);

        public void LogException(Exception exception) => Write("ERROR", exception.ToString());

        private void Write(string level, string message)
        {
            var now = DateTime.Now;
            var technicalSettings = settingsManager?.GetTechnicalSettings();
            var folder = technicalSettings?.LogFilesLocation ?? this.folder;
            message = technicalSettings?.MachineLogPrefix switch
            {
                LogPrefix.Prefix => $"{Environment.MachineName} {message}",
                LogPrefix.Suffix => $"{message} {Environment.MachineName}",
                _ => message
            };
            lock (sync)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, $"{now:yyyy-MM-dd}.log"),
                    $"{now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}");
            }
        }
    }
}
