/*
 * Which selected rows a batch button acts on: library apps that are not installed or failed to
 * install, and installed apps that are outdated, scanned and idle.
 */
using System;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.ViewModels;
using CyneRix.ClientApp.ViewModels.ApplicationViewModels;

namespace CyneRix.ClientApp.Helper;

public static class ApplicationPredicates
{
    public static Func<ApplicationViewModelBase, bool> AppsToInstallPredicate { get; } =
        app => app is LibraryApplicationViewModel { Status: InstallationStatus.NotInstalled or InstallationStatus.Failed };

    public static Func<ApplicationViewModelBase, bool> AppsToUpdatePredicate { get; } =
        app => app is InstalledApplicationViewModel { IsOutdated: true };
}
