/*
 * Builds install inputs from application view models and registry entries, and answers runtime
 * questions about them. GenerateInstallCommandArgs is the main path. For portable apps it renames
 * the registered file to an "_Old" copy at once, then returns args whose success callback writes
 * the registry entry and whose failure callback moves the file back. For other apps it returns
 * installer args that, on updates, find running processes, ask the user and kill them. The AppPath
 * and Folder values written on success are the same value names that GetInstallationPath and the
 * rename step read.
 */
using CyneRix.ClientApp.Helper;
using CyneRix.ClientApp.Localization;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.ClientApp.ViewModels;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Unity;

namespace CyneRix.ClientApp.Extensions;

public static class ModelExtension
{
    /// <summary>
    /// Each access resolves the service from the static App.UnityContainer, so the service is
    /// looked up on every use rather than stored, and the container must be configured before any
    /// method here runs.
    /// </summary>
    private static IRegistryManager registryManager => App.UnityContainer.Resolve<IRegistryManager>();
    private static IDialogService dialogService => App.UnityContainer.Resolve<IDialogService>();
    private static ILogger logger => App.UnityContainer.Resolve<ILogger>();

    /// <summary>
    /// Reads the value named "&lt;flagName&gt;_&lt;internal name, else Name&gt;"; for example, flag
    /// "X" for an app with no internal name and Name "Foo" reads "X_Foo". A missing value defaults
    /// to "0", so an unset flag counts as off.
    /// </summary>
    public static bool IsAppFlagOff(this RegistryObject obj, ApplicationDto appModel, string flagName)
    {
        var appRegOnlyFlag = flagName + "_" + (appModel.VelverenInternalName ?? appModel.Name);
        return obj.Get(appRegOnlyFlag, "0") == "0";
    }

    /// <summary>
    /// Collects every running process whose name matches a trimmed process key; duplicates across
    /// keys are kept. Any exception yields an empty array, so the shown code never returns null.
    /// </summary>
    public static Process[]? FindRelatedProcesses(this ApplicationViewModelBase model)
    {
        try
        {
            if(model.VelverenProcessKeys.Any())
            {

                return model.VelverenProcessKeys
                            .Select(pk => pk.Trim())
                            .SelectMany(p => Process.GetProcessesByName(p))
                            .ToArray();
            }
            return Array.Empty<Process>();
        }
        catch(Exception)
        {
            return Array.Empty<Process>();
        }
    }

    /// <summary>
    /// Traditional installs return InstallLocation without checking the disk. Other types try the
    /// stored Folder, then the directory of the stored AppPath, and return the first one that
    /// exists on disk, or null if neither does.
    /// </summary>
    public static string? GetInstallationPath(this RegistryObject registryObject, ApplicationDto appModel)
    {

        if(appModel.Type == ApplicationType.Traditional)
        {
            return registryObject.InstallLocation;
        }

        var appFolder = registryObject.Get<string?>("Folder", null);

        if(!string.IsNullOrWhiteSpace(appFolder) && Directory.Exists(appFolder))
        {
            return appFolder;
        }
        appFolder = Path.GetDirectoryName(registryObject.Get<string?>("AppPath", null));

        if(!string.IsNullOrWhiteSpace(appFolder) && Directory.Exists(appFolder))
        {
            return appFolder;
        }
        return null;
    }


    /// <summary>
    /// For portable apps, this call already renames the previously registered file, and only the
    /// returned OnFailure callback moves it back.
    /// </summary>
    public static InstallCommandArgs GenerateInstallCommandArgs(this ApplicationViewModelBase app,
                                                                TechnicalSettings technicalSettings,
                                                                DownloadSettings downloadSettings,
                                                                Progress<(InstallationStatus status, ProgressArgs args)>? progressCallback,
                                                                bool forceUpdate = false, bool singleOperation = false)
    {
        if(app.IsPortable)
        {
            var destination = downloadSettings.PortablesLocation;
            // The tuple holds the renamed "_Old" path, the path registered before, and the
            // registered Folder; all three are empty when no registry entry matches.
            var (tempFile, originalFileName, oldFolder) = MarkPortableApplicationAsReadyToRemove(registryManager, app);
            bool isUpdate = app is InstalledApplicationViewModel;
            // An update reinstalls next to the old file, for example at "D:\Apps" for an old
            // AppPath of "D:\Apps\Tool.exe"; a new install goes to the configured portables
            // location.
            destination = isUpdate ? Path.GetDirectoryName(originalFileName) : destination;

            if(!Directory.Exists(destination))
            {
                Directory.CreateDirectory(destination);
            }

            var appPath = Path.Combine(destination, app.GetFilenameFromUrl());
            // The file "Tool.zip" in "D:\Portables" gives appPath "D:\Portables\Tool.zip" and
            // baseFolder "D:\Portables\Tool".
            var baseFolder = Path.Combine(destination, Path.GetFileNameWithoutExtension(appPath));

            return new InstallPortableCommandArgs(app)
                   {
                       VelverenInternalName = app.VelverenInternalName,
                       AppName = app.Name,
                       InstallArgs = app.InstallArgs,
                       InstallUrl = app.InstallUrl,
                       FilePath = appPath,
                       BaseFolder = baseFolder,
                       OnSuccess = () =>
                                   {
                                       // Records the app under a key named after app.Name,
                                       // preferring LatestVersion over Version, and stores the
                                       // AppPath and Folder values that later lookups read.
                                       registryManager.UpdateRegistry(new RegistryUpdateCommand(Path.Combine(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RallaTixPortableApps", app.Name),
                                                                                                new KeyValuePair<string, object?>("DisplayName",app.Name),
                                                                                                new KeyValuePair<string, object?>("DisplayVersion", app.LatestVersion ?? app.Version),
                                                                                                new KeyValuePair<string, object?>("InstallDate", DateTime.Now),
                                                                                                new KeyValuePair<string, object?>("AppPath", appPath),
                                                                                                new KeyValuePair<string, object?>("Publisher", app.Vendor),
                                                                                                new KeyValuePair<string, object?>("DisplayIcon", appPath),
                                                                                                new KeyValuePair<string, object?>("Folder", baseFolder)));
                                       // When an update lands in a different base folder (compared
                                       // ignoring case), the previous folder is moved aside with
                                       // an "_Old" suffix.
                                       if(isUpdate && !string.Equals(oldFolder, baseFolder, StringComparison.OrdinalIgnoreCase))
                                       {
                                           TryRenameDirectory(oldFolder!);
                                       }
                                   },
                       OnFailure = () => RenameFile(tempFile, originalFileName),
                       Progress = progressCallback,
                       CancellationToken = app.CancellationTokenSource!.Token
                   };
        }

        // Silent mode needs both the global setting and the app's auto-install flag. A restore
        // point is requested only for single operations. A missing token source falls back to
        // CancellationToken.None, whereas the portable branch dereferences it.
        var result = new InstallCommandArgs(app)
                     {
                         VelverenInternalName = app.VelverenInternalName,
                         Version = app.CurrentVersion,
                         AppName = app.Name,
                         InstallArgs = app.InstallArgs,
                         InstallUrl = app.InstallUrl,
                         SilentInstall = technicalSettings.IsSilentInstall && app.IsAutoInstallEnabled,
                         IsUpdate = app is InstalledApplicationViewModel,
                         ShouldCreateRestorePoint = singleOperation,
                         CancellationToken = app.CancellationTokenSource?.Token ?? CancellationToken.None,
                         Progress = progressCallback
                     };

        if(result.IsUpdate)
        {
            // The update check runs through the WPF dispatcher because it may show a confirmation
            // dialog; the callback returns the task produced by that async lambda.
            result.CanInstallValidationCallback = a =>
                                                  {
                                                      return Application.Current.Dispatcher.Invoke(async () =>
                                                                                                   {
                                                                                                       return await EnsureProcessNotRunningBeforeUpdate(app, forceUpdate);
                                                                                                   });
                                                  };
        }
        return result;
    }

    private static async Task<bool> EnsureProcessNotRunningBeforeUpdate(ApplicationViewModelBase app, bool forceUpdate)
    {

        bool closed = true;
        // With no process keys there is nothing to look for, so the result is true.
        if(!app.VelverenProcessKeys.Any())
        {
            return closed;
        }

        var processes = FindRelatedProcesses(app);

        if(processes.Any())
        {
            try
            {
                if(!forceUpdate)
                {
                    // Each distinct process name appears once as an indented bullet on its own
                    // line.
                    var processListMessage = string.Join("\n", processes.Select(pr => "  • " + pr.ProcessName).Distinct());
                    // The localized format receives the wrapped list as its first argument and the
                    // app name as its second.
                    var confirmationMessage = string.Format(TranslationSource.Instance[".AppsView_KIllProcess_ConfirmationMessageFormat"],
                                                            $":\n\n{processListMessage}\n\n",
                                                            app.Name);

                    // A dismissed dialog returns null, which GetValueOrDefault turns into a
                    // refusal.
                    if(!dialogService.ShowConfirmation(confirmationMessage).GetValueOrDefault())
                    {
                        // The catch below handles this exception like any other, so a refusal is
                        // logged and returns false instead of propagating.
                        throw new OperationCanceledException($"Update for {app.Name} has been canceled by the user");
                    }
                }

                foreach(var process in processes)
                {
                    // Each kill ends the whole process tree and runs on the thread pool so the
                    // dispatcher thread is not blocked; the processes are killed one after
                    // another.
                    await Task.Run(() => process.Kill(entireProcessTree: true));
                    closed = true;
                }
            }
            catch(Exception ex)
            {
                // Any failure, including the user's refusal, reports false to the validation
                // callback.
                logger.LogException(ex);
                closed = false;
            }
        }
        return closed;
    }

    /// <summary>
    /// Renames the matching registered file to "&lt;name&gt;_Old&lt;ext&gt;" in the same folder, so
    /// "C:\Portables\Tool.exe" becomes "C:\Portables\Tool_Old.exe". Returns the renamed path, the
    /// original path and the Folder value, or three empty strings when nothing matches.
    /// </summary>
    private static (string, string, string) MarkPortableApplicationAsReadyToRemove(IRegistryManager registryManager, ApplicationViewModelBase model)
    {
        var registryEntry = registryManager.GetRegistryObject(RegistryQuery.PortableAppsQuery,
                                                    app => ApplicationMatcher.MatchPortable(app, model));

        if(registryEntry == null)
        {
            return (string.Empty, string.Empty, string.Empty);
        }

        var filePath = registryEntry.Get("AppPath", string.Empty);
        var folderPath = registryEntry.Get("Folder", string.Empty);

        var extension = Path.GetExtension(filePath);
        var appName = Path.GetFileNameWithoutExtension(filePath);

        var newFilePath = Path.Combine(Path.GetDirectoryName(filePath)!, $"{appName}_Old{extension}");

        // OnFailure in GenerateInstallCommandArgs reverses this rename by moving the file back.
        RenameFile(filePath, newFilePath);

        return (newFilePath, filePath, folderPath);
    }

    /// <summary>
    /// Any exception, for example from an existing "_Old" folder, is swallowed so that it does not
    /// escape the OnSuccess callback.
    /// </summary>
    private static void TryRenameDirectory(string directory)
    {
        try
        {
            if(Directory.Exists(directory))
            {
                Directory.Move(directory, directory + "_Old");
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// The file moves only when the source exists and a target is given; File.Move does not
    /// overwrite, so an existing target throws to the caller.
    /// </summary>
    private static void RenameFile(string filePath, string newFilePath)
    {
        if(File.Exists(filePath) && !string.IsNullOrEmpty(newFilePath))
        {
            File.Move(filePath, newFilePath);
        }
    }

    /// <summary>
    /// Finished, failed and cancelled states all become Idle, extracting and installing show as
    /// Updating, and any unlisted state falls back to Idle.
    /// </summary>
    public static OperationStatus ToOperationStatus(this InstallationStatus status)
    => status switch
    {
        InstallationStatus.Pending => OperationStatus.PendingOperation,
        InstallationStatus.Downloading => OperationStatus.Downloading,
        InstallationStatus.Downloaded or InstallationStatus.Failed or InstallationStatus.Cancelled => OperationStatus.Idle,
        InstallationStatus.Extracting or InstallationStatus.Installing => OperationStatus.Updating,
        _ => OperationStatus.Idle,
    };
}
