/*
 * Collects catalog apps, installed apps and the names of apps to remove, from any thread. Adds go
 * straight into ConcurrentBags, which keep duplicates and no order. Each getter copies the current
 * contents with ToArray, so callers enumerate a fixed snapshot while other threads keep adding.
 */
using CyneRix.ClientApp.ViewModels.ApplicationViewModels;
using CyneRix.ClientApp.ViewModels;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace CyneRix.ClientApp.Services.Implementations;

public class AppsConcurrentBag
{
    private readonly ConcurrentBag<LibraryApplicationViewModel> libraryApps = [];
    private readonly ConcurrentBag<InstalledApplicationViewModel> installedApps = [];
    private readonly ConcurrentBag<string> appsToRemove = [];

    /// <summary>
    /// Every access builds a new array, so read it once when iterating it repeatedly.
    /// </summary>
    public IEnumerable<LibraryApplicationViewModel> LibraryApps => new ThreadSafeEnumerable<LibraryApplicationViewModel>(libraryApps.ToArray());
    public IEnumerable<InstalledApplicationViewModel> InstalledApps => new ThreadSafeEnumerable<InstalledApplicationViewModel>(installedApps.ToArray());
    public IEnumerable<string> AppsToRemove => new ThreadSafeEnumerable<string>(appsToRemove.ToArray());

    public void AddLibraryApp(LibraryApplicationViewModel libraryApp) => libraryApps.Add(libraryApp);
    public void AddInstalledApp(InstalledApplicationViewModel installedApp) => installedApps.Add(installedApp);
    public void AddAppToRemove(string app) => appsToRemove.Add(app);
}
