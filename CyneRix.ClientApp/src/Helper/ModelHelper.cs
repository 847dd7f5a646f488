/*
 * Builds the row view models of the app lists from a catalog entry and its registry data, and
 * checks the registry after an install. Per-app flags come from the options key (see
 * IRegistryManagerExtensions.GetApplicationRegistryProperties); a missing flag means enabled.
 * An installed app is OutDated when its version is lower than the catalog's or cannot be
 * compared; then LatestVersion holds the catalog version.
 */
using System;
using System.IO;
using System.Linq;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.ClientApp.ViewModels;
using CyneRix.ClientApp.ViewModels.ApplicationViewModels;
using CyneRix.Core.Models;

namespace CyneRix.ClientApp.Helper;

public static class ModelHelper
{
    /// <summary>
    /// File name of the app's download, from its URL; "Name.exe" when the URL names no file.
    /// </summary>
    public static string GetFilenameFromUrl(this ApplicationViewModelBase app)
    {
        var fileName = app.InstallUrl?.GetFileNameFromUrl();
        return Path.HasExtension(fileName) ? fileName : $"{app.Name}.exe";
    }

    public static LibraryApplicationViewModel CreateLibraryApplication(ApplicationDto app, InstallationStatus status,
                                                                       RegistryObject registryProperties, string aboutUrl, string displayIcon)
    {
        var model = new LibraryApplicationViewModel(app) { Status = status };
        Fill(model, app, registryProperties, displayIcon);
        model.Version = app.Version;
        return model;
    }

    public static InstalledApplicationViewModel CreateInstalledApplication(ApplicationDto app, string displayName, RegistryObject registryProperties,
                                                                           string displayIcon, Status? status, string version, string aboutUrl,
                                                                           string uninstallString, string installationPath)
    {
        var model = new InstalledApplicationViewModel();
        Fill(model, app, registryProperties, displayIcon);
        var versionStatus = status ?? (VersionHelper.GetAppVersionStatus(version, app.Version) is Status.UpToDate ? Status.UpToDate : Status.OutDated);

        model.Version = string.IsNullOrEmpty(version) ? app.Version : version;
        model.InitStatus = versionStatus;
        model.InitLatestVersion = app.Version;
        model.Status = versionStatus;
        model.LatestVersion = versionStatus == Status.OutDated ? app.Version : null;
        model.UninstallArgs = uninstallString;
        model.InstallLocation = installationPath;
        model.AboutUrl = string.IsNullOrEmpty(aboutUrl) ? app.AboutUrl : aboutUrl;
        model.IsAutoUpdateEnabled = registryProperties?.IsAppFlagOff(app, "Skip") ?? true;
        // Set last: turning the scan off also clears Status and LatestVersion.
        model.IsAutoScanEnabled = registryProperties?.IsAppFlagOff(app, "DisableAutoCheck") ?? true;
        return model;
    }

    /// <summary>
    /// True when the registry lists the app as installed (portable apps: as recorded by this program).
    /// </summary>
    public static bool VerifyApplicationInstalled(IRegistryManager registryManager, ApplicationViewModelBase app)
    {
        var dto = new ApplicationDto
        {
            Name = app.Name,
            Vendor = app.Vendor,
            Type = app.IsPortable ? ApplicationType.Portable : ApplicationType.Installer
        };

        return registryManager.GetRegistryObject(RegistryQuery.InstalledAppsQuery, ro => ApplicationMatcher.IsMatch(dto, ro) != null) != null;
    }

    private static void Fill(ApplicationViewModelBase model, ApplicationDto app, RegistryObject registryProperties, string displayIcon)
    {
        model.Name = app.Name;
        model.Vendor = app.Vendor;
        model.Category = app.Category;
        model.CurrentVersion = app.Version;
        model.InstallUrl = app.InstallUrl;
        model.InstallArgs = app.InstallArgs;
        model.IconUrl = string.IsNullOrEmpty(app.IconUrl) ? displayIcon : app.IconUrl;
        model.IsPortable = app.Type == ApplicationType.Portable;
        model.IsArmApp = app.IsArm;
        model.VelverenInternalName = app.VelverenInternalName;
        model.VelverenProcessKeys = (app.ProcessKeys ?? string.Empty)
                                    .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                                    .ToList();
        model.IsAutoInstallEnabled = registryProperties?.IsAppFlagOff(app, "Manual_Install") ?? true;
    }
}
