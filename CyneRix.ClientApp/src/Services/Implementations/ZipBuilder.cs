/*
 * Collects diagnostic material into one zip archive through a fluent builder. Create opens the
 * output file and archive, each With method adds one kind of entry, and Build closes both and
 * returns the path. Every public method except Create first calls EnsureBuilderInitialized, which
 * throws InvalidOperationException if Create has not run. Text sections are written to a
 * fixed-name file in the temp folder, copied into the archive and then deleted. Each With step
 * catches and logs its own errors, so a failing section is left out and the chain goes on with the
 * next one.
 */
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using CyneRix.Core.System;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;

namespace CyneRix.ClientApp.Services.Implementations;

public class ZipBuilder : IZipBuilder
{
    /// <summary>
    /// These three fields hold the single archive being built; Create sets them and Build disposes
    /// them.
    /// </summary>
    private FileStream? outputStream;
    private ZipArchive? zipOutput;
    private string? outputZipFile;

    private readonly IApplicationManager applicationManager;
    private readonly IRegistryManager registryManager;
    private readonly ISettingsManager settingsManager;
    private readonly ISystemTaskScheduler systemTaskScheduler;
    private readonly ILogger logger;
    public ZipBuilder(IApplicationManager applicationManager,
                      IRegistryManager registryManager,
                      ISettingsManager settingsManager,
                      ISystemTaskScheduler systemTaskScheduler,
                      ILogger logger)
    {
        this.applicationManager = applicationManager;
        this.registryManager = registryManager;
        this.settingsManager = settingsManager;
        this.systemTaskScheduler = systemTaskScheduler;
        this.logger = logger;
    }

    public IZipBuilder Create(string fileName)
    {
        outputZipFile = fileName;
        // FileMode.Create overwrites an existing file of the same name instead of failing.
        outputStream = new FileStream(outputZipFile, FileMode.Create);
        zipOutput = new ZipArchive(outputStream, ZipArchiveMode.Create);
        return this;
    }
    public IZipBuilder WithLogs()
    {
        EnsureBuilderInitialized();
        try
        {
            var technicalSettings = settingsManager.GetTechnicalSettings();
            // Null settings give an empty path, for which Directory.Exists returns false, so no
            // logs are added and nothing is thrown.
            string folderPath = technicalSettings?.LogFilesLocation ?? string.Empty;
            if (Directory.Exists(folderPath))
            {
                // Takes only files directly in the folder whose names end in .log, compared
                // case-insensitively; subfolders are not searched.
                var logFiles = Directory.GetFiles(folderPath)
                                        .Where(file => file.EndsWith(".log", StringComparison.OrdinalIgnoreCase));
                if (logFiles.Any())
                {
                    foreach (var logFile in logFiles)
                    {
                        string filename = Path.GetFileName(logFile);
                        // Entries use the bare file name, so all logs sit at the archive root. A
                        // file that cannot be read throws out of the loop: logs already added
                        // stay, later ones are skipped, and the error is logged below.
                        zipOutput!.CreateEntryFromFile(logFile, filename);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogError("Failed to include logs file into export zip due to an error " + ex.Message, ex);
        }
        return this;
    }
    public IZipBuilder WithRegistryKeys()
    {
        EnsureBuilderInitialized();
        try
        {
            // Grouping by registry node writes each key header once, followed by the properties of
            // every object under that node.
            var regObjectsGroupedByRegNode = registryManager.GetRegistryObjects(RegistryQuery.CollectRegistryDataQuery)
                                                            .GroupBy(d => d.RegNode);
            string filename = Path.Combine(Path.GetTempPath(), "registry info.txt");
            using (StreamWriter writer = new(filename))
            {
                foreach (var regObjectGroup in regObjectsGroupedByRegNode)
                {
                    writer.WriteLine($"Key: [{regObjectGroup.Key}]\n");
                    foreach (var regObject in regObjectGroup)
                    {
                        foreach (var prop in regObject.Properties)
                        {
                            // Empty values and values equal to the key itself are left out.
                            // Example: in the group for key "Abc", a property whose value is "ABC"
                            // is skipped because the comparison ignores case.
                            if (!string.IsNullOrEmpty(prop.Value) && !string.Equals(regObjectGroup.Key, prop.Value, StringComparison.OrdinalIgnoreCase))
                            {
                                writer.WriteLine($"{prop.Key} = {prop.Value}");
                            }
                        }
                        // A blank line after each object and another after each key group separate
                        // the blocks in the text file.
                        writer.WriteLine(string.Empty);
                    }
                    writer.WriteLine(string.Empty);
                }
                // The writer is closed before the file is copied so all buffered text is flushed
                // to disk; the using block's later dispose then has nothing left to do.
                writer.Close();
                writer.Dispose();
                zipOutput!.CreateEntryFromFile(filename, Path.GetFileName(filename));
                // The temp file is removed once its content is in the archive; a failed delete is
                // ignored.
                SafeRemoveTempFile(filename);
            }
        }
        catch (Exception ex)
        {
            logger.LogError("Failed to include registry info into export zip due to an error " + ex.Message, ex);
        }
        return this;
    }
    public IZipBuilder WithSettings()
    {
        EnsureBuilderInitialized();
        try
        {
            // The settings file is read from the machine-wide application data folder; if it is
            // absent, nothing is added and no error is logged.
            string filepath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                           "Northwind Labs",
                                           "app-settings.json");
            if (File.Exists(filepath))
            {
                zipOutput!.CreateEntryFromFile(filepath, Path.GetFileName(filepath));
            }
        }
        catch (Exception ex)
        {
            logger.LogError("Failed to include settings file into export zip due to an error " + ex.Message, ex);
        }
        return this;
    }
    public IZipBuilder WithSystemInfo()
    {
        EnsureBuilderInitialized();
        try
        {
            // The report goes to a fixed name in the temp folder, so the file from a previous
            // export is overwritten.
            string filename = Path.Combine(Path.GetTempPath(), "system info.txt");
            using (StreamWriter writer = new(filename))
            {
                var workstationInfo = WorkstationInfo.GetInfo();
                writer.WriteLine("System Info");
                writer.WriteLine("------------------------------------");
                writer.WriteLine("Machine: " + Environment.MachineName);
                writer.WriteLine("OS Name: " + workstationInfo.OsName);
                writer.WriteLine("OS Version: " + workstationInfo.OsVersion);
                writer.WriteLine($"OS Architecture: {RuntimeInformation.OSArchitecture}");
                writer.WriteLine("Time zone: " + TimeZoneInfo.Local.DisplayName);
                // The embedded "\n" plus WriteLine leaves a blank line between the sections.
                writer.WriteLine("Region: " + workstationInfo.Region + "\n");
                writer.WriteLine("Application Info");
                writer.WriteLine("------------------------------------");
                writer.WriteLine("Name: Home Updater");
                writer.WriteLine($"Version: {App.AppVersion}\n");
                writer.WriteLine("NET Info");
                writer.WriteLine("------------------------------------");
                writer.WriteLine($"Version: {Environment.Version}");
                writer.WriteLine("Framework Description: " + RuntimeInformation.FrameworkDescription);
                writer.Close();
                writer.Dispose();
                // EnsureBuilderInitialized has already ruled out null, so this call always runs
                // despite the null-conditional operator.
                zipOutput?.CreateEntryFromFile(filename, Path.GetFileName(filename));
                SafeRemoveTempFile(filename);
            }
        }
        catch (Exception ex)
        {
            logger.LogError("Failed to include system info into export zip due to an error " + ex.Message, ex);
        }
        return this;
    }
    public IZipBuilder WithUpdaterConfigs()
    {
        EnsureBuilderInitialized();
        try
        {
            // updater.ini is looked up in the folder of the running executable.
            string configPath = Path.Combine(Path.GetDirectoryName(Environment.ProcessPath!)!, "updater.ini");
            if (File.Exists(configPath))
            {
                zipOutput!.CreateEntryFromFile(configPath, Path.GetFileName(configPath));
            }
        }
        catch (Exception ex)
        {
            logger.LogError("Failed to include updater.ini file into export zip due to an error " + ex.Message, ex);
        }
        return this;
    }
    public IZipBuilder WithAppCatalogInfo()
    {
        EnsureBuilderInitialized();
        try
        {
            var appCatalogInfo = applicationManager.GetAppsCatalogInfo();
            string filename = Path.Combine(Path.GetTempPath(), "app catalog info.txt");
            using (StreamWriter writer = new(filename))
            {
                writer.WriteLine("Metadata info");
                writer.WriteLine("------------------------------------");
                writer.WriteLine("Version: " + appCatalogInfo.MetadataVersion);
                // The modified timestamp is written on its own line, without a label, and followed
                // by a blank line.
                writer.WriteLine(appCatalogInfo.ModifiedDateTime + "\n");
                writer.WriteLine("Installed apps info");
                writer.WriteLine("------------------------------------");
                writer.WriteLine($"Total installed apps: {appCatalogInfo.Apps.Count()}");
                // Each count enumerates Apps again. Statuses other than UpToDate, OutDated and
                // Unknown count only toward the total.
                writer.WriteLine($"Total up to date apps: {appCatalogInfo.Apps.Where(s => s.Status is Models.Status.UpToDate).Count()}");
                writer.WriteLine($"Total outdated apps: {appCatalogInfo.Apps.Where(s => s.Status is Models.Status.OutDated).Count()}");
                writer.WriteLine($"Scan disabled for apps: {appCatalogInfo.Apps.Where(s => s.Status is Models.Status.Unknown).Count()}\n");
                foreach (var app in appCatalogInfo.Apps)
                {
                    // Unknown is shown as "Scan disabled", matching the count line above, and an
                    // empty version is written as "1.0".
                    string status = app.Status is Models.Status.Unknown ? "Scan disabled" : app.Status.ToString();
                    string version = string.IsNullOrEmpty(app.Version) ? "1.0" : app.Version;
                    writer.WriteLine("App Name: " + app.Name);
                    writer.WriteLine("Version: " + version);
                    writer.WriteLine("Status: " + status + "\n");
                }
                writer.Close();
                writer.Dispose();
                zipOutput!.CreateEntryFromFile(filename, Path.GetFileName(filename));
                SafeRemoveTempFile(filename);
            }
        }
        catch (Exception ex)
        {
            logger.LogError("Failed to include settings file into export zip due to an error " + ex.Message, ex);
        }
        return this;
    }
    public IZipBuilder WithScheduledTasksInfo()
    {
        EnsureBuilderInitialized();
        try
        {
            // Three fixed scheduled task names are queried one by one.
            List<string> taskNames =
            [
                "RallaTix Home Updater - Check Apps",
                "RallaTix Home Updater - Update Apps",
                "RallaTix Home Updater - Self Updater"
            ];
            StringBuilder sb = new();
            foreach (string taskName in taskNames)
            {
                var taskInfo = systemTaskScheduler.GetScheduledTaskInfo(taskName);
                // Tasks reporting IsEmpty add no text, so the file lists only the tasks that were
                // found.
                if (!taskInfo.IsEmpty)
                {
                    sb.AppendLine($"Task: {taskName}");
                    sb.AppendLine("------------------------------------------------");
                    sb.AppendLine($"Created: {taskInfo.CreatedTime}");
                    sb.AppendLine($"Last Run: {taskInfo.LastRun}");
                    sb.AppendLine($"Next Run: {taskInfo.NextRun}");
                    sb.AppendLine($"Missed Runs: {taskInfo.MissedRuns}");
                    sb.AppendLine($"Is Enabled: {taskInfo.IsEnabled}");
                    sb.AppendLine($"Run When Available: {taskInfo.RunWhenAvailable}");
                    sb.AppendLine($"Run As: {taskInfo.User}");
                    // ActionInfo is appended as-is after the labelled fields.
                    sb.AppendLine(taskInfo.ActionInfo);
                    sb.AppendLine();
                }
            }
            string infoToWrite = sb.ToString();
            // If none of the tasks were found, no temp file or entry is created and only a debug
            // message is logged.
            if (!string.IsNullOrEmpty(infoToWrite))
            {
                string filename = Path.Combine(Path.GetTempPath(), "scheduled tasks.txt");
                using (StreamWriter writer = new(filename))
                {
                    writer.Write(infoToWrite);
                    writer.Close();
                    writer.Dispose();

                    zipOutput!.CreateEntryFromFile(filename, Path.GetFileName(filename));
                    SafeRemoveTempFile(filename);
                }
            }
            else
            {
                logger.LogDebug("There are no available scheduled tasks for Home Updater");
            }
        }
        catch (Exception ex)
        {
            logger.LogError("Failed to include scheduled tasks info into export zip due to an error " + ex.Message, ex);
        }
        return this;
    }
    public string Build()
    {
        EnsureBuilderInitialized();
        // The archive is disposed before its stream because disposing a ZipArchive in Create mode
        // writes the zip's central directory into the still-open stream. Afterwards the fields
        // still point at the disposed objects, so Create must be called again before more entries
        // are added.
        zipOutput?.Dispose();
        outputStream?.Dispose();
        return outputZipFile!;
    }
    /// <summary>
    /// Best-effort delete: any exception, for example from a file that is still locked, is
    /// swallowed so that cleanup never fails the With step that called it.
    /// </summary>
    private static void SafeRemoveTempFile(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);  // Attempt to delete the temp file, ignore exceptions
            }
        }
        catch { }
    }
    private void EnsureBuilderInitialized()
    {
        // Both the archive and its stream must exist; they are set together only by Create.
        if (zipOutput is null || outputStream is null)
        {
            throw new InvalidOperationException("Builder was not initialized, make sure to call Create before calling builder methods.");
        }
    }
}
