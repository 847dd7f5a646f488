/*
 * Installs, fetches and uninstalls desktop applications by running installer and uninstaller
 * processes and reporting each stage through the caller's progress reporter.
 * InstallApplicationAsync takes a local installer or one from the download cache, unpacks it when
 * it is packed, wraps the run in an optional restore point, and accepts only exit codes listed in
 * KnownSuccessExitCodes. Per-app entries in WhiteListAppsAndInstallationDelay set the installer
 * file-name prefix, whether the shell or cmd.exe launches the installer, and how long a silent
 * install may run before it counts as done. Uninstalling runs msiexec with /X or launches the
 * stored uninstall command and waits for the processes it starts.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Helper;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using CyneRix.Core.Settings.Models;
using Microsoft.VisualBasic;


namespace CyneRix.ClientApp.Services.Implementations;

using CyneRix.Core.System;

using System.Diagnostics.CodeAnalysis;

public partial class InstallationManager : IInstallationManager
{
    private const string MsiCommand = "msiexec";
    
    /// <summary>
    /// Keys are matched case-insensitively, so "rustdesk" finds the "RustDesk" entry; apps not
    /// listed here run with no shell, no cmd wrapper, no name prefix and no polling delay.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, ApplicationArgs> WhiteListAppsAndInstallationDelay = new Dictionary<string, ApplicationArgs>(StringComparer.OrdinalIgnoreCase)
    {
        { "RustDesk", new ApplicationArgs(60, 1, SilentNamePrefix: "", UseShell: false, UiNamePrefix: "", UseCmd: false) },
        { "SumatraPDF", new ApplicationArgs(60, 2, SilentNamePrefix: "", UiNamePrefix: "-install", UseShell: true, UseCmd: false) },
        { "PotPlayer", new ApplicationArgs(0, 1, SilentNamePrefix: "", UiNamePrefix: "", UseShell: false, UseCmd: true) },
        { "Dashboard", new ApplicationArgs(90, 1, SilentNamePrefix: "", UiNamePrefix: "", UseShell: true, UseCmd: false) },

    };

    
    /// <summary>
    /// Any installer exit code not in this table fails the install, so 3010 succeeds while, for
    /// example, 1603 throws; the descriptions are only used when looking up membership, never
    /// logged from here.
    /// </summary>
    private static readonly IReadOnlyDictionary<int, string> KnownSuccessExitCodes = new Dictionary<int, string>
    {
        { 0, "The operation completed successfully" },
        { 1, "The installation completed successfully, but one or more of the actions from the installation sequence caused a warning or a non-fatal error." },
        { 1641, "The requested operation completed successfully. The system will be restarted so the changes can take effect" },
        { 3010, "The requested operation is successful. Changes will not be effective until the system is rebooted" },
        { 3011, "The requested operation is successful. Changes will not be effective until the service is restarted" }
    };
    
    /// <summary>
    /// Collaborators supplied by the constructor; settings are re-read from settingsManager on each
    /// call rather than cached.
    /// </summary>
    private readonly IApplicationDownloader applicationDownloader;
    private readonly ISettingsManager settingsManager;
    private readonly IInstallersCleaner installersCleaner;
    private readonly IAppsUnpacker appsUnpacker;
    private readonly IOperationSystemService operationSystem;
    private readonly ILogger logger;

    public InstallationManager(
        IApplicationDownloader applicationDownloader, 
        IOperationSystemService operationSystem,
        ISettingsManager settingsManager, 
        IInstallersCleaner installersCleaner, 
        IAppsUnpacker appsUnpacker,
        ILogger logger)
    {
        this.applicationDownloader = applicationDownloader;
        this.operationSystem = operationSystem;
        this.settingsManager = settingsManager;
        this.installersCleaner = installersCleaner;
        this.appsUnpacker = appsUnpacker;
        this.logger = logger;
    }

    public async Task InstallApplicationAsync(InstallCommandArgs args)
    {
        // Both settings objects are read before the try block so the finally block can consult
        // them even when the install fails or is cancelled early.
        var downloadSettings = settingsManager.GetDownloadSettings();
        var appearanceSettings = settingsManager.GetAppearanceSettings();
        var desktop = new Desktop(args.AppName, logger);
        // Starts as an empty snapshot so the finally block always has a value to restore, even if
        // cancellation fires before the real snapshot is taken.
        var desktopShortcuts = Shortcuts.Empty();
        // Collects every path produced for this install (downloaded file, unpacked executable,
        // unpacked root folder) so the finally block can hand them all to the cleaner.
        var installerFiles = new List<string>();
        try
        {
            args.CancellationToken.ThrowIfCancellationRequested();
            desktopShortcuts = desktop.GetDesktopSnapshot();

            string? tempFile;
            // An existing local installer path is used as-is, skipping both cache lookup and
            // download.
            if (!string.IsNullOrEmpty(args.InstallerFullPath) && File.Exists(args.InstallerFullPath))
            {
                tempFile = args.InstallerFullPath;
            }
            else
            {
                tempFile = await DownloadOrGetInstallerFromCacheAsync(args, downloadSettings.CacheLocation);
            }

            installerFiles.Add(tempFile);
            if (appsUnpacker.IsInstallerPacked(tempFile))
            {
                var extracted = appsUnpacker.UnpackInstaller(args.VelverenInternalName, args.AppName, tempFile);
                // The extracted paths are recorded before they are validated, so a failed unpack
                // still gets its leftovers registered for cleanup.
                installerFiles.AddRange([extracted.Executable, extracted.RootFolder]);
                if (string.IsNullOrEmpty(extracted.Executable) || !File.Exists(extracted.Executable))
                {
                    throw new InvalidOperationException("Unpacked data does not contain a valid application installer");
                }

                tempFile = extracted.Executable;
            }

            args.Progress.Report((InstallationStatus.Installing, ProgressArgs.Empty()));
            args.CancellationToken.ThrowIfCancellationRequested();
            logger.LogDebug($"[{args.AppName}]: Started installing '{tempFile}' with arguments '{args}'.");
            // Failures while creating the restore point are logged inside the helper and do not
            // stop the install.
            await TryCreateRestorePointWhenEnabledAsync(args.AppName, args.ShouldCreateRestorePoint, args.CancellationToken);

            var install = await InstallAsync(tempFile, args);
            // A silent install cut short by the delay limit in InstallAsync reports exit code 1,
            // which is in the success table, so it passes this check.
            if (!KnownSuccessExitCodes.ContainsKey(install.ExitCode))
            {
                throw new InvalidOperationException($"[{args.AppName}]: Failed to install application: {install.ExitCode} {install.Message}.");
            }
            args.CancellationToken.ThrowIfCancellationRequested();
            // Waits ten seconds after the installer returns before committing the restore point
            // and reporting Installed; cancellation during this wait ends as Cancelled.
            await Task.Delay(TimeSpan.FromSeconds(10), args.CancellationToken);
            await TryCommitRestorePointWhenCreatedAsync(args.ShouldCreateRestorePoint, args.CancellationToken);
            args.CancellationToken.ThrowIfCancellationRequested();
            logger.LogDebug($"[{args.AppName}]: '{tempFile}' installer exit code: {install.ExitCode} {install.Message}.");
            args.Progress.Report((InstallationStatus.Installed, ProgressArgs.Empty()));
        }
        catch (OperationCanceledException)
        {
            // Cancellation is reported but not rethrown, so the caller's await completes normally;
            // every other exception is reported as Failed, logged and rethrown.
            args.Progress.Report((InstallationStatus.Cancelled, ProgressArgs.Empty()));
        }
        catch (Exception e)
        {
            args.Progress.Report((InstallationStatus.Failed, ProgressArgs.Empty()));
            logger.LogException(e);
            throw;
        }
        finally
        {
            // Puts the desktop back to the snapshot taken before the installer ran when the user
            // has asked for shortcut removal.
            if (appearanceSettings.IsRemoveDesktopShortcuts)
            {
                desktop.RestoreDesktopSnapshot(desktopShortcuts);
            }

            // Installer files are kept only when the download settings say so; otherwise they are
            // queued for cleanup rather than deleted here.
            if (installerFiles.Count != 0 && !downloadSettings.IsKeepInstallers)
            {
                this.installersCleaner.RegisterForCleanup(args.AppName, installerFiles.ToArray());
            }
        }
    }

    private async Task TryCreateRestorePointWhenEnabledAsync(string appName, bool createRestorePoint, CancellationToken cancellationToken)
    {
        try
        {
            // A restore point needs both the per-call flag and the technical setting; missing
            // technical settings count as disabled.
            if (!createRestorePoint)
            {
                return;
            }
            
            var settings = settingsManager.GetTechnicalSettings();
            if (!(settings?.IsRestorePointBeforeUpdate ?? false))
            {
                return;
            }

            var description = "Software Updater Restore Point";
            await operationSystem.CreateRestorePointAsync(new CreateRestorePointArgs(appName, description), cancellationToken);
        }
        catch (Exception e)
        {
            logger.LogException(e);
        }
    }

    private async Task TryCommitRestorePointWhenCreatedAsync(bool createRestorePoint, CancellationToken cancellationToken)
    {
        try
        {
            if (!createRestorePoint)
            {
                return;
            }
            
            // Uses the same two-part gate as creation, so a commit is only attempted when a
            // restore point would have been requested.
            var settings = settingsManager.GetTechnicalSettings();
            if (!(settings?.IsRestorePointBeforeUpdate ?? false))
            {
                return;
            }

            // Same description text as the one passed when the restore point was created.
            var description = "Software Updater Restore Point";
            await operationSystem.CommitRestorePointAsync(new CommitRestorePointArgs(description), cancellationToken);
        }
        catch (Exception e)
        {
            logger.LogException(e);
        }
    }

    public async Task InstallPortableApplicationAsync(InstallPortableCommandArgs args)
    {
        try
        {
            logger.LogDebug($"[{args.AppName}]: Started downloading portable app: '{args.InstallUrl}'.");
            args.Progress.Report((InstallationStatus.Downloading, ProgressArgs.Empty()));
            args.CancellationToken.ThrowIfCancellationRequested();
            // Wraps the downloader's byte progress so every update reaches the caller tagged as
            // Downloading.
            var progress = new Progress<ProgressArgs>(p =>
            {
                args.Progress.Report((InstallationStatus.Downloading, p));
            });
            var fileName = await applicationDownloader.DownloadPortableAppAsync(args.VelverenInternalName, args.InstallUrl, args.FilePath, progress, args.CancellationToken);
            // The downloader signals failure with a null or empty file name rather than an
            // exception.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new InvalidOperationException($"[{args.AppName}]: Unable to download application from '{args.InstallUrl}'.");
            }

            logger.LogDebug($"[{args.AppName}]: Portable application '{fileName}' has been successfully downloaded.");
            await Task.Delay(TimeSpan.FromSeconds(1), args.CancellationToken);
            args.CancellationToken.ThrowIfCancellationRequested();
            // Only archives the unpacker recognises are extracted into BaseFolder; other downloads
            // are left where they were saved and still count as installed.
            if (appsUnpacker.CanUncompress(args.VelverenInternalName, fileName))
            {
                args.Progress.Report((InstallationStatus.Extracting, ProgressArgs.Empty()));
                // Extraction runs on the thread pool so a large archive does not block the
                // caller's thread.
                await Task.Run(
                    () => appsUnpacker.Uncompress(args.VelverenInternalName, args.AppName, fileName, args.BaseFolder),
                    args.CancellationToken);
            }

            args.CancellationToken.ThrowIfCancellationRequested();
            // OnSuccess runs before Installed is reported; OnFailure runs on both cancellation and
            // error, and only errors are rethrown.
            args.OnSuccess?.Invoke();
            args.Progress.Report((InstallationStatus.Installed, ProgressArgs.Empty()));
        }
        catch (OperationCanceledException)
        {
            args.Progress.Report((InstallationStatus.Cancelled, ProgressArgs.Empty()));
            args.OnFailure?.Invoke();
        }
        catch (Exception e)
        {
            logger.LogException(e);
            args.Progress.Report((InstallationStatus.Failed, ProgressArgs.Empty()));
            args.OnFailure?.Invoke();
            throw;
        }
    }

    /// <summary>
    /// Fetches the installer without running it, turning cancellation and errors into a null result
    /// plus a Cancelled or Failed progress report instead of an exception.
    /// </summary>
    public async Task<string?> GetInstallerAsync(InstallCommandArgs installArgs)
    {
        try
        {
            var downloadSettings = settingsManager.GetDownloadSettings();
            return await DownloadOrGetInstallerFromCacheAsync(installArgs, downloadSettings.CacheLocation);
        }
        catch (OperationCanceledException)
        {
            installArgs.Progress.Report((InstallationStatus.Cancelled, ProgressArgs.Empty()));
            return null;
        }
        catch (Exception e)
        {
            installArgs.Progress.Report((InstallationStatus.Failed, ProgressArgs.Empty()));
            logger.LogDebug($"[{installArgs.AppName}]: Unable to download the installer due to an error: {e.Message}.");
            logger.LogException(e);
            return null;
        }
    }

    
    private async Task<string> DownloadOrGetInstallerFromCacheAsync(InstallCommandArgs args, string cacheFolder)
    {
        try
        {
            var download = new DownloadArgs
            {
                VelverenName = args.VelverenInternalName,
                AppName = args.AppName,
                AppVersion = args.Version,
                DownloadFolder = cacheFolder,
                DownloadUrl = args.InstallUrl,
                FallbackName = ApplicationMatcher.GetInstallerName(args),
                NamePrefix = TryGetNamePrefix(args.AppName, args.SilentInstall)
            };
            // Resolves the path the installer would have in the cache folder; if that file already
            // exists it is reused and no download happens.
            var fileName = await applicationDownloader.GetAppNameAsync(download, args.CancellationToken);
            if (!File.Exists(fileName))
            {
                logger.LogDebug($"[{args.AppName}]: Started downloading: '{args.InstallUrl}'.");
                args.Progress.Report((InstallationStatus.Downloading, ProgressArgs.Empty()));
                args.CancellationToken.ThrowIfCancellationRequested();
                var progress = new Progress<ProgressArgs>(p =>
                {
                    args.Progress.Report((InstallationStatus.Downloading, p));
                });
                // The download goes to the resolved cache path, and its returned name replaces
                // that path as the method's result.
                fileName = await applicationDownloader.DownloadAppAsync(args.VelverenInternalName, args.InstallUrl, fileName, progress, args.CancellationToken);
                if (string.IsNullOrEmpty(fileName))
                {
                    throw new InvalidOperationException($"[{args.AppName}]: Unable to download application from '{args.InstallUrl}'.");
                }
                
                logger.LogDebug($"[{args.AppName}]: File '{fileName}' downloaded successfully.");
            }
            else
            {
                logger.LogDebug($"[{args.AppName}]: Found app installer '{Path.GetFileName(fileName)}' in cache folder '{cacheFolder}'");
            }

            return fileName;
        }
        catch
        {
            throw;
        }
    }

    private static string? TryGetNamePrefix(string appName, bool isSilentInstall)
    {
        // Example: "sumatrapdf" with a UI install yields "-install", with a silent install yields
        // the empty silent prefix; an unlisted app also yields an empty string.
        if (WhiteListAppsAndInstallationDelay.TryGetValue(appName, out ApplicationArgs args))
        {
            return isSilentInstall ? args.SilentNamePrefix : args.UiNamePrefix;
        }

        return string.Empty;
    }
    
    private static Task<InstallerResponse> InstallAsync(string fileName, InstallCommandArgs args)
    {
        
        return Task.Run(async () =>
        {
            string? message = null;
            // For an unlisted app the lookup leaves applicationArgs null, so the null-conditional
            // reads fall back to no shell and no cmd wrapper.
            WhiteListAppsAndInstallationDelay.TryGetValue(args.AppName, out ApplicationArgs applicationArgs);
            var useShell = applicationArgs?.UseShell ?? false;
            var useCmd = applicationArgs?.UseCmd ?? false;
            
            // Arguments are passed only for silent installs, with each '*' turned into a double
            // quote; for example /D=*C:\Apps* becomes /D="C:\Apps".
            var arguments = !args.SilentInstall ? string.Empty : args.InstallArgs?.Replace('*', '"') ?? string.Empty;
            // Files ending in .exe (any case) are started directly or through cmd.exe; every other
            // file is handed to msiexec.
            ProcessStartInfo psi = fileName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)
                ? GetProcessStartInfoForExe(fileName, arguments, args.SilentInstall, useShell, useCmd)
                : GetProcessStartInfoForMsi(fileName, arguments);
            Process process;
            if (args.SilentInstall)
            {
                process = Process.Start(psi)!;
            }
            else
            {
                process = await Task.Run(() => Process.Start(psi)!, args.CancellationToken);
                process.EnableRaisingEvents = true;
            }
            using var startedProcess = process;
            // Both redirected streams start draining before the wait loop, so a chatty installer
            // cannot fill its pipe and stall while the loop waits for it to exit.
            var output = psi.RedirectStandardOutput ? process.StandardOutput.ReadToEndAsync() : Task.FromResult(string.Empty);
            var errors = psi.RedirectStandardError ? process.StandardError.ReadToEndAsync() : Task.FromResult(string.Empty);
            
            int attempt = 1;
            // The loop ends once the process exits or stops responding; the exit code read after
            // the loop comes from the process itself.
            while (!process.HasExited && process.Responding)
            {
                // Listed apps with a positive delay are polled rather than awaited. Example with
                // delay 60 and limit 2: wait 60 s, attempt 1 is below 2 so attempt becomes 2, wait
                // 2 s; wait 60 s again, attempt 2 reaches the limit and the method returns exit
                // code 1 while the installer may still be running.
                if (WhiteListAppsAndInstallationDelay.ContainsKey(args.AppName) && args.SilentInstall && applicationArgs.Delay > 0)
                {
                    await Task.Delay(TimeSpan.FromSeconds(applicationArgs.Delay), args.CancellationToken);
                    if (attempt >= applicationArgs.MaxAttempts)
                    {
                        return new InstallerResponse(1, $"App {args.AppName} has been installed.");
                    }

                    attempt++;
                }
                else
                {
                    // Every other case waits on the process with the caller's token, then the
                    // two-second pause lets the loop recheck HasExited.
                    process.WaitForExit(args.CancellationToken);
                }
                
                await Task.Delay(TimeSpan.FromSeconds(2), args.CancellationToken);
            }

            // Output is collected only for silent, finished, non-shell runs, because
            // shell-launched processes have no redirected streams; standard error is used when
            // standard output is empty.
            if (args.SilentInstall && process.HasExited && !useShell)
            {
                message = await output;
                if (string.IsNullOrEmpty(message))
                {
                    message = await errors;
                }
            }
            
            return new InstallerResponse(process.ExitCode, message);
        }, args.CancellationToken);
    }

    private static ProcessStartInfo GetProcessStartInfoForExe(string fileName, string? args, bool isSilent, bool useShell = false, bool useCmd = false)
    {
        if (isSilent)
        {
            // The cmd.exe route quotes the installer path inside the /c command line and redirects
            // all three streams with no window.
            if (useCmd)
            {
                return new ProcessStartInfo
                {
                    FileName = "cmd.exe",
                    Arguments = $"/c \"{fileName}\" {args}",
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardInput = true,
                    Verb = "runas"
                };
            }
            // Stream redirection requires UseShellExecute to be false, so the redirect flags are
            // the inverse of useShell.
            return new ProcessStartInfo
            {
                FileName = $"\"{fileName}\"",
                Arguments = args ?? string.Empty,
                RedirectStandardOutput = !useShell,
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = useShell,
                RedirectStandardError = !useShell,
                RedirectStandardInput = !useShell,
                Verb = "runas"
            };
        }

        // Non-silent installs always go through the shell with a normal window, letting the user
        // drive the installer's UI and the runas verb request elevation.
        return new ProcessStartInfo
        {
            FileName = $"\"{fileName}\"",
            Arguments = args ?? string.Empty,
            WindowStyle = ProcessWindowStyle.Normal,
            UseShellExecute = true,
            Verb = "runas"
        };
    } 


    private static ProcessStartInfo GetProcessStartInfoForMsi(string fileName, string? args)
    {

        // Example: C:\cache\app.msi with "/qn" gives /i "C:\cache\app.msi" /qn; with no arguments
        // the window stays visible, otherwise it is hidden.
        var result = new StringBuilder($"/i \"{fileName}\"");
        if (!string.IsNullOrEmpty(args))
        {
            result.Append($" {args}");
        }
            
        return new ProcessStartInfo
        {
            FileName = MsiCommand,
            Arguments = result.ToString(),
            RedirectStandardOutput = true,
            WindowStyle = string.IsNullOrEmpty(args) ? ProcessWindowStyle.Normal : ProcessWindowStyle.Hidden,
            UseShellExecute = false,
            RedirectStandardError = true,
            RedirectStandardInput = true,
            Verb = "runas"
        };
    }
        

    public async Task UninstallApplicationAsync(UninstallCommandArgs args, CancellationToken cancellationToken)
    {
        // For portable apps UninstallArgs holds the file path to delete; a missing file is treated
        // as already removed.
        if (args.IsPortable)
        {
            if (!File.Exists(args.UninstallArgs))
            {
                return;
            }
            File.Delete(args.UninstallArgs);
            logger.LogDebug($"[{args.Name}]: portable app: '{args.UninstallArgs}' has been removed.");
        }
        else
        {
            await Task.Run(async () =>
                {
                    // Any uninstall string mentioning msiexec, in any case, is treated as a
                    // Windows Installer command line.
                    if (args.UninstallArgs.Contains(MsiCommand, StringComparison.OrdinalIgnoreCase))
                    {
                        UninstallMsi(args, cancellationToken);
                    }
                    else
                    {
                        UninstallExecutable(args, cancellationToken);
                    }

                    // After a completed uninstall, waits six more seconds before the call returns.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(6), cancellationToken);
                    }

                    return;
                },
                cancellationToken);
        }
    }

    private void UninstallMsi(UninstallCommandArgs args, CancellationToken token)
    {
        // Strips the executable name and turns install switches into remove switches; for example
        // "MsiExec.exe /I{PRODUCT-CODE}" becomes " /X{PRODUCT-CODE}", which is passed to msiexec.
        var arguments = args.UninstallArgs
            .Replace("MsiExec.exe", "", StringComparison.OrdinalIgnoreCase)
            .Replace("/I", "/X", StringComparison.OrdinalIgnoreCase)
            .Replace("/i", "/X", StringComparison.OrdinalIgnoreCase);
        var startInfo = new ProcessStartInfo
        {
            FileName = MsiCommand,
            Arguments = arguments,
            CreateNoWindow = true,
            UseShellExecute = false,
            RedirectStandardOutput = true,
            Verb = "runas"
        };
        
        logger.LogDebug($"[{args.Name}]: started uninstaller command: '{startInfo.FileName}' with arguments '{startInfo.Arguments}'.");
        using var process = Process.Start(startInfo)!;
        process.WaitForExit(token);
    }

    private void UninstallExecutable(UninstallCommandArgs args, CancellationToken token)
    {
        logger.LogDebug($"[{args.Name}]: started uninstaller '{args.UninstallArgs}'");
        // Interaction.Shell returns the started program's process ID, or zero when no ID is
        // available, which selects the fallback search below.
        var pId = Interaction.Shell(args.UninstallArgs, AppWinStyle.MinimizedFocus, Wait: false);
        if (pId > 0)
        {
            // Polls every 50 ms until all processes the helper links to this ID have exited; on
            // cancellation they are killed before the cancellation exception is thrown.
            var processes = ProcessHelper.GetAssociatedProcesses(pId);
            while (processes.Any(x => !x.HasExited))
            {
                if (token.IsCancellationRequested)
                {
                    processes.ForAll(p => p.Kill());
                    token.ThrowIfCancellationRequested();
                }

                Thread.Sleep(50);
            }
        }
        else
        {
            var processes = Process.GetProcesses();
            var process = processes.FirstOrDefault(p =>
            {
                try
                {
                    // Falls back to the first process whose name or file description contains the
                    // app name (case-sensitive) and that owns a main window; processes whose
                    // module details cannot be read throw and are skipped.
                    return ((p.ProcessName?.Contains(args.Name) ?? false)
                            || (p.MainModule?.FileVersionInfo?.FileDescription?.Contains(args.Name) ?? false)) &&
                           p.MainWindowHandle != IntPtr.Zero;
                }
                catch
                {
                    return false;
                }
            });
            // No matching process means nothing to wait for, so the uninstall is treated as
            // finished.
            if (process is null)
            {
                return;
            }

            process.WaitForExit(token);
        }
    }
}
