/*
 * Installs or updates a portable application so that the previous copy can be recovered until the
 * outcome is known. The matching registry entry is looked up first, and its file is renamed aside
 * with a GUID suffix. The new install is then handed to the installation manager with two
 * callbacks. On success, one callback writes the registry entry and deletes the set-aside file and
 * any superseded folder. On failure, the other moves the set-aside file back under its old name.
 * The tuple from the rename step is the state both callbacks share.
 */
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ILogger = CyneRix.Core.Services.Interfaces.ILogger;

namespace CyneRix.ClientApp.Helper
{
    public static class InstallManagerExtension
    {
        public async static Task InstallPortableAsync(this IInstallationManager installationManager, string portableDir, IRegistryManager registryManager
            , IProgress<(InstallationStatus, double?)> progress, ApplicationViewModelBase app)
        {
            (string tempFile, string originalFileName, string oldFolder) = MarkPortableApplicationAsReadyToRemove(registryManager, app);
            // The registered file has just been moved aside, so its directory is kept only when a
            // file still exists at that path. With no registry match the name is empty,
            // File.Exists returns false and portableDir is used.
            portableDir = File.Exists(originalFileName) ? Path.GetDirectoryName(originalFileName) : portableDir;
            if (!Directory.Exists(portableDir))
                Directory.CreateDirectory(portableDir);

            string appPath = Path.Combine(portableDir, ModelHelper.GetFilenameFromUrl(app));
            // Archives get a folder named after the file without its extension, e.g.
            // D:\Portables\tool.zip gives D:\Portables\tool. For a plain executable the folder is
            // empty, and it is stored empty in the registry.
            string baseFolder = Unpacker.IsCompressed(appPath) ? Path.Combine(portableDir, Path.GetFileNameWithoutExtension(appPath)) : string.Empty;

            await installationManager.InstallPortableApplicationAsync(
                new InstallPortableCommandArgs()
                {
                    AppName = app.Name,
                    InstallArgs = app.InstallArgs,
                    InstallUrl = app.InstallUrl,
                    FilePath = appPath,
                    BaseFolder = baseFolder,
                }
                , progress: progress
                , onSuccessfullInstall: () =>
                {
                    // Records the install under a per-app subkey. DisplayVersion prefers
                    // LatestVersion and falls back to Version when that is null. The same path
                    // serves as both AppPath and DisplayIcon.
                    registryManager.UpdateRegistry(new RegistryUpdateCommand(
                     subKey: Path.Combine("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RallaTixPortableApps", app.Name),
                     updatePairs: new KeyValuePair<string, object>[]
                     {
                        new("DisplayName", app.Name),
                        new("DisplayVersion", app.LatestVersion ?? app.Version),
                        new("InstallDate", DateTime.Now),
                        new("AppPath", appPath),
                        new("Publisher", app.Vendor),
                        new("DisplayIcon", appPath),
                        new("Folder", baseFolder),
                     }
                     ));
                    TryRemoveFile(tempFile);
                    // The earlier folder is deleted only when it differs from the new one,
                    // ignoring case, so an update into the same folder does not remove the files
                    // just installed.
                    if (!string.Equals(oldFolder, baseFolder, StringComparison.OrdinalIgnoreCase))
                        TryRemoveDirectory(oldFolder);
                }
                , onFailedInstall: () =>
                {
                    // Restores the set-aside file. When there was no earlier install the temp path
                    // is empty, and RenameFile does nothing.
                    RenameFile(tempFile, originalFileName);
                }
                , cancellationToken: CancellationToken.None);
        }

        /// <summary>
        /// Returns the temp path, the original path and the old folder, or three empty strings when
        /// no registered portable app matches the model.
        /// </summary>
        private static (string tempFile, string originalFileName, string oldFolder) MarkPortableApplicationAsReadyToRemove(IRegistryManager registryManager, ApplicationViewModelBase model)
        {
            var match = registryManager.GetRegistryObject(RegistryQuery.PortableAppsQuery
                , app => ApplicationMatcher.MatchPortable(app, model));

            if (match == null)
                return (string.Empty, string.Empty, string.Empty);

            string appPath = match.Get("AppPath", string.Empty);
            string oldFolder = match.Get("Folder", string.Empty);
            // A fresh GUID suffix keeps the set-aside name distinct from the original path and
            // from earlier set-aside copies, e.g. tool.exe becomes tool.exe_<guid>.
            string newFilePath = appPath + "_" + Guid.NewGuid().ToString();
            RenameFile(appPath, newFilePath);
            return (newFilePath, appPath, oldFolder);
        }

        /// <summary>
        /// Deletion errors, such as a locked file, are swallowed, so cleanup cannot throw out of
        /// the success callback.
        /// </summary>
        private static void TryRemoveFile(string fullPath)
        {
            try
            {
                if (File.Exists(fullPath))
                    File.Delete(fullPath);
            }
            catch { }
        }
        private static void TryRemoveDirectory(string directory)
        {
            try
            {
                if (Directory.Exists(directory))
                    Directory.Delete(directory, true);
            }
            catch { }
        }
        private static void RenameFile(string filePath, string newFilePath)
        {
            // A missing source or an empty target turns this into a no-op, which lets callers pass
            // the empty strings produced when nothing was installed before.
            if (File.Exists(filePath) && !string.IsNullOrEmpty(newFilePath))
            {
                File.Move(filePath, newFilePath);
            }
        }
    }
}
