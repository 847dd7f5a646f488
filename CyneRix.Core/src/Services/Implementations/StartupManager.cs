using System.Diagnostics;
using System.Management;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using Task = System.Threading.Tasks.Task;

namespace CyneRix.Core.Services.Implementations;

/// <summary>
/// Lists and changes what starts with Windows: the Run keys (HKLM, its 32-bit view and HKCU), the
/// user's and the common Startup folders, scheduled tasks started at logon or boot, and services
/// that start automatically or have been disabled.
/// Run entries and Startup-folder files are switched on and off the way Windows does it, through
/// the Explorer\StartupApproved keys; tasks through Task Scheduler; services through their start
/// mode.
/// </summary>
public class StartupManager : IStartupManager
{
    private const string StartupApprovedKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\StartupApproved";
    private const string ServicesKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\";
    private const string Enabled = "Auto";
    private const string Disabled = "Disabled";

    /// <summary>
    /// Run keys with the StartupApproved subkey that holds their entries' state.
    /// </summary>
    private static readonly (RegistryHive Hive, string Key, string Approved)[] RunKeys =
    [
        (RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "Run"),
        (RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Run", "Run32"),
        (RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "Run")
    ];

    /// <summary>
    /// Startup folders with the hive whose StartupApproved\StartupFolder key holds their files' state.
    /// </summary>
    private static readonly (Environment.SpecialFolder Folder, RegistryHive Hive)[] StartupFolders =
    [
        (Environment.SpecialFolder.Startup, RegistryHive.CurrentUser),
        (Environment.SpecialFolder.CommonStartup, RegistryHive.LocalMachine)
    ];

    public Task<IEnumerable<StartupObject>> GetStartupObjectsAsync()
    {
        return Task.Run<IEnumerable<StartupObject>>(() =>
            [.. GetRunEntries(), .. GetStartupFolderEntries(), .. GetTaskEntries(), .. GetServiceEntries()]);
    }

    public Task<bool> UpdateObjectStateAsync(StartupObject startupObject, StartupStateAction action)
    {
        return Task.Run(() => startupObject.Type switch
        {
            StartupObjectType.Application => UpdateRunEntry(startupObject, action),
            StartupObjectType.Startup => UpdateStartupFolderEntry(startupObject, action),
            StartupObjectType.Task => UpdateTask(startupObject, action),
            StartupObjectType.Service => UpdateService(startupObject, action),
            _ => throw new ArgumentOutOfRangeException(nameof(startupObject), startupObject.Type, "Unknown startup object type.")
        });
    }

    /// <summary>
    /// Splits a command line into the program (unquoted, environment variables expanded) and its
    /// arguments: a quoted program ends at the closing quote, an unquoted one after ".exe", or
    /// else at the first space.
    /// </summary>
    public static (string File, string Arguments) SplitCommandLine(string commandLine)
    {
        var line = Environment.ExpandEnvironmentVariables(commandLine).Trim();
        int end;

        if (line.StartsWith('"') && (end = line.IndexOf('"', 1)) > 0)
        {
            return (line[1..end], line[(end + 1)..].Trim());
        }

        end = line.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
        end = end >= 0 ? end + ".exe".Length : line.IndexOf(' ');

        return end < 0 ? (line, string.Empty) : (line[..end], line[end..].Trim());
    }

    private static IEnumerable<StartupObject> GetRunEntries()
    {
        foreach (var (hive, keyName, approved) in RunKeys)
        {
            using var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
            using var key = baseKey.OpenSubKey(keyName);

            if (key == null)
            {
                continue;
            }

            foreach (var valueName in key.GetValueNames().Where(name => name.Length > 0))
            {
                var (file, arguments) = SplitCommandLine(key.GetValue(valueName)?.ToString() ?? string.Empty);
                var state = IsApproved(hive, approved, valueName) ? StartupObjectState.Enabled : StartupObjectState.Disabled;

                yield return Create(valueName, file, arguments, StartupObjectType.Application, state, key.Name);
            }
        }
    }

    private static IEnumerable<StartupObject> GetStartupFolderEntries()
    {
        foreach (var (specialFolder, hive) in StartupFolders)
        {
            var folder = Environment.GetFolderPath(specialFolder);

            if (!Directory.Exists(folder))
            {
                continue;
            }

            foreach (var file in Directory.EnumerateFiles(folder).Where(file => !Path.GetFileName(file).Equals("desktop.ini", StringComparison.OrdinalIgnoreCase)))
            {
                var state = IsApproved(hive, "StartupFolder", Path.GetFileName(file)) ? StartupObjectState.Enabled : StartupObjectState.Disabled;

                yield return Create(Path.GetFileNameWithoutExtension(file), file, string.Empty, StartupObjectType.Startup, state, null);
            }
        }
    }

    private static IEnumerable<StartupObject> GetTaskEntries()
    {
        using var taskService = new TaskService();

        return taskService.AllTasks
            .Where(task => task.Definition.Triggers.Any(trigger => trigger.TriggerType is TaskTriggerType.Logon or TaskTriggerType.Boot))
            .Select(task => (Task: task, Action: task.Definition.Actions.OfType<ExecAction>().FirstOrDefault()))
            .Where(item => item.Action != null)
            .Select(item => Create(
                item.Task.Name,
                SplitCommandLine(item.Action.Path).File,
                item.Action.Arguments,
                StartupObjectType.Task,
                item.Task.Enabled ? StartupObjectState.Enabled : StartupObjectState.Disabled,
                item.Task.Path))
            .ToList();
    }

    private static IEnumerable<StartupObject> GetServiceEntries()
    {
        var services = new List<StartupObject>();

        using var searcher = new ManagementObjectSearcher(
            "SELECT Name, DisplayName, PathName, StartMode FROM Win32_Service WHERE StartMode = 'Auto' OR StartMode = 'Disabled'");
        using var results = searcher.Get();

        foreach (ManagementObject service in results)
        {
            var (file, arguments) = SplitCommandLine(service["PathName"]?.ToString() ?? string.Empty);
            var startMode = service["StartMode"]?.ToString();
            var state = startMode == Disabled ? StartupObjectState.Disabled : StartupObjectState.Enabled;

            var startupObject = Create(service["DisplayName"]?.ToString(), file, arguments, StartupObjectType.Service, state, ServicesKey + service["Name"]);
            startupObject.StartMode = startMode;
            services.Add(startupObject);
            service.Dispose();
        }

        return services;
    }

    private static StartupObject Create(string displayName, string file, string arguments, StartupObjectType type, StartupObjectState state, string registryPath)
    {
        return new StartupObject
        {
            DisplayName = displayName,
            File = string.IsNullOrEmpty(arguments) ? file : $"{file} {arguments}",
            Publisher = File.Exists(file) ? FileVersionInfo.GetVersionInfo(file).CompanyName : null,
            Type = type,
            State = state,
            StartMode = state == StartupObjectState.Enabled ? Enabled : Disabled,
            RegistryPath = registryPath
        };
    }

    private static bool UpdateRunEntry(StartupObject startupObject, StartupStateAction action)
    {
        foreach (var (hive, keyName, approved) in RunKeys)
        {
            using var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);

            if (!string.Equals(startupObject.RegistryPath, $@"{baseKey.Name}\{keyName}", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            if (action == StartupStateAction.Remove)
            {
                using var key = baseKey.OpenSubKey(keyName, true);
                key?.DeleteValue(startupObject.DisplayName, false);
            }

            SetApproved(hive, approved, startupObject.DisplayName, action);
            return true;
        }

        return false;
    }

    private static bool UpdateStartupFolderEntry(StartupObject startupObject, StartupStateAction action)
    {
        var folder = Path.GetDirectoryName(startupObject.File);

        foreach (var (specialFolder, hive) in StartupFolders)
        {
            if (!string.Equals(folder, Environment.GetFolderPath(specialFolder), StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            if (action == StartupStateAction.Remove)
            {
                File.Delete(startupObject.File);
            }

            SetApproved(hive, "StartupFolder", Path.GetFileName(startupObject.File), action);
            return true;
        }

        return false;
    }

    private static bool UpdateTask(StartupObject startupObject, StartupStateAction action)
    {
        using var taskService = new TaskService();
        using var task = taskService.GetTask(startupObject.RegistryPath);

        if (task == null)
        {
            return false;
        }

        if (action == StartupStateAction.Remove)
        {
            task.Folder.DeleteTask(task.Name, false);
        }
        else
        {
            task.Enabled = action == StartupStateAction.Enable;
        }

        return true;
    }

    private static bool UpdateService(StartupObject startupObject, StartupStateAction action)
    {
        var name = startupObject.RegistryPath[ServicesKey.Length..];

        using var service = new ManagementObject($"Win32_Service.Name='{name}'");
        var result = action == StartupStateAction.Remove
            ? service.InvokeMethod("Delete", null)
            : service.InvokeMethod("ChangeStartMode", [action == StartupStateAction.Enable ? "Automatic" : Disabled]);

        // Win32_Service methods return 0 on success.
        return Convert.ToUInt32(result) == 0;
    }

    /// <summary>
    /// An entry without a StartupApproved value is enabled; otherwise the low bit of the value's
    /// first byte marks it disabled (02 enabled, 03 disabled).
    /// </summary>
    private static bool IsApproved(RegistryHive hive, string approved, string valueName)
    {
        using var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
        using var key = baseKey.OpenSubKey($@"{StartupApprovedKey}\{approved}");

        return key?.GetValue(valueName) is not byte[] { Length: > 0 } data || (data[0] & 1) == 0;
    }

    /// <summary>
    /// Writes the 12-byte StartupApproved value: 02 when enabled, 03 followed (from byte 4) by the
    /// time it was disabled; a removed entry loses its value.
    /// </summary>
    private static void SetApproved(RegistryHive hive, string approved, string valueName, StartupStateAction action)
    {
        using var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
        using var key = baseKey.CreateSubKey($@"{StartupApprovedKey}\{approved}");

        if (action == StartupStateAction.Remove)
        {
            key.DeleteValue(valueName, false);
            return;
        }

        var data = new byte[12];
        data[0] = action == StartupStateAction.Enable ? (byte)2 : (byte)3;

        if (action == StartupStateAction.Disable)
        {
            BitConverter.GetBytes(DateTime.Now.ToFileTime()).CopyTo(data, 4);
        }

        key.SetValue(valueName, data, RegistryValueKind.Binary);
    }
}
