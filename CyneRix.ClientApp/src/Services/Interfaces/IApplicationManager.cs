using System.Collections.Generic;
using CyneRix.ClientApp.Events;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Implementations;
using CyneRix.Core.Models;

namespace CyneRix.ClientApp.Services.Interfaces
{
    /// <summary>
    /// Keeps the catalog apps ("App Library") and the installed ones ("My Apps") as row view models.
    /// </summary>
    public interface IApplicationManager
    {
        void InitializeApps(ApplicationMetadata appsMetadata);
        IEnumerable<ApplicationViewModelBase> GetApps(string appsKey);
        IEnumerable<ApplicationViewModelBase> GetAllApps();
        IEnumerable<UninstallApplicationModel> GetAppsToUninstall();
        AppsCatalogInfo GetAppsCatalogInfo();
        void HandleAppInstall(ApplicationDto app);
        void HandleAppDownload(ApplicationDto app, ApplicationDownloaded @event);
        void HandleAppUninstall(params string[] removedApps);
    }
}
