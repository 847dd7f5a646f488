/*
 * View model of the Apps screen (navigation item 1). On load it downloads the catalog through
 * IApplicationService, lets ApplicationManager build the "My Apps" and "App Library" lists and
 * hands them to the two tab view models (container singletons) and to the sidebar summary; then it
 * shows the scheduler reminder when enabled and starts the updater when the technical settings ask
 * for an update on open. The top bar installs, updates or uninstalls the selected rows of the
 * selected tab. Installs, downloads, removals, progress, settings, imports and language changes
 * published by other code are passed to ApplicationManager and the lists handed over again. Jot
 * keeps LayoutMode under Name and saves it on OnLayoutChanged.
 */
using CyneRix.ClientApp.Events;
using CyneRix.ClientApp.Helper;
using CyneRix.ClientApp.Localization;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.ClientApp.ViewModels.ApplicationViewModels;
using CyneRix.Core.Extensions;
using CyneRix.Core.System;
using Microsoft.Extensions.Configuration;
using Prism.Commands;
using System.Windows.Input;

namespace CyneRix.ClientApp.ViewModels;

public class ApplicationViewModel : BaseViewModel
{
    #region Fields

    private const string MyAppsKey = "My Apps";
    private const string AppLibraryKey = "App Library";

    private readonly IApplicationService applicationService;
    private readonly IApplicationManager applicationManager;
    private readonly IConfiguration configuration;
    private readonly IReminder reminder;
    private readonly ITrayManager trayManager;
    private LayoutMode layoutMode;
    private int selectedTabIndex;
    private TabViewModelBase selectedTab;
    private List<InstalledApplicationViewModel> updatingApps = [];
    private readonly DelegateCommand rescanCommand;
    private readonly DelegateCommand startUpdaterCommand;
    private ICommand installSelectedCommand;
    private ICommand updateSelectedCommand;
    private ICommand uninstallSelectedCommand;

    #endregion

    #region Constructors

    public ApplicationViewModel(IApplicationService applicationService, IApplicationManager applicationManager, IConfiguration configuration, IReminder reminder,
        ITrayManager trayManager, InstalledApplicationTabViewModel installedTab, LibraryApplicationTabViewModel libraryTab)
    {
        this.applicationService = applicationService;
        this.applicationManager = applicationManager;
        this.configuration = configuration;
        this.reminder = reminder;
        this.trayManager = trayManager;
        InstalledTab = installedTab;
        LibraryTab = libraryTab;
        selectedTab = installedTab;

        Banners = [new Banner { UniqueId = "Demo", ActionId = "Demo", Url = "https://links.example/home-updater-demo" },];
        rescanCommand = new DelegateCommand(OnRescanCommandExecuted, () => !Sidebar.IsUpdaterStarted);
        startUpdaterCommand = new DelegateCommand(OnStartUpdaterCommandExecuted, () => !Sidebar.IsUpdaterStarted);
        Sidebar = new ApplicationSidebarViewModel(new SidebarInfo(), new ApplicationSummaryInfo(), new BannersInfo(Banners.Count), false,
            rescanCommand, startUpdaterCommand, new DelegateCommand(OnCancelUpdaterCommandExecuted, () => Sidebar.IsUpdaterStarted));

        EventAggregator.GetEvent<ApplicationInstalled>().Subscribe(OnApplicationInstalled);
        EventAggregator.GetEvent<ApplicationDownloaded>().Subscribe(OnApplicationDownloaded);
        EventAggregator.GetEvent<ApplicationRemoved>().Subscribe(OnApplicationRemoved);
        EventAggregator.GetEvent<ProgressChanged>().Subscribe(OnProgressChanged);
        EventAggregator.GetEvent<SettingsChanged>().Subscribe(_ => RefreshInstalledApps());
        EventAggregator.GetEvent<ImportCompleted>().Subscribe(_ => RefreshInstalledApps());
        EventAggregator.GetEvent<LocalizationChanged>().Subscribe(OnLocalizationChanged);

        // Applies the stored LayoutMode through its setter.
        App.StateTracker.Track(this);
    }

    #endregion

    #region Properties

    public event EventHandler OnLayoutChanged;

    /// <summary>
    /// Jot key of the stored state.
    /// </summary>
    public string Name => "Apps";

    public LayoutMode LayoutMode
    {
        get => layoutMode;
        set => SetProperty(ref layoutMode, value, () =>
        {
            InstalledTab.LayoutMode = value;
            LibraryTab.LayoutMode = value;
            OnLayoutChanged?.Invoke(this, EventArgs.Empty);
        });
    }

    public InstalledApplicationTabViewModel InstalledTab { get; }

    public LibraryApplicationTabViewModel LibraryTab { get; }

    public int SelectedTabIndex
    {
        get => selectedTabIndex;
        set => SetProperty(ref selectedTabIndex, value, () => SelectedTab = value == 0 ? InstalledTab : LibraryTab);
    }

    /// <summary>
    /// The tab whose selected rows the top-bar commands act on; CommandButtonBehavior binds it.
    /// </summary>
    public TabViewModelBase SelectedTab
    {
        get => selectedTab;
        private set => SetProperty(ref selectedTab, value);
    }

    public ApplicationSidebarViewModel Sidebar { get; }

    public List<Banner> Banners { get; }

    public ICommand InstallSelectedCommand => installSelectedCommand ??= new DelegateCommand(OnInstallSelectedCommandExecuted);

    public ICommand UpdateSelectedCommand => updateSelectedCommand ??= new DelegateCommand(OnUpdateSelectedCommandExecuted);

    public ICommand UninstallSelectedCommand => uninstallSelectedCommand ??= new DelegateCommand(OnUninstallSelectedCommandExecuted);

    #endregion

    #region Command handlers

    private async void OnInstallSelectedCommandExecuted()
    {
        var apps = GetSelectedApps(ApplicationPredicates.AppsToInstallPredicate).OfType<LibraryApplicationViewModel>().ToList();
        await LibraryTab.InstallApplicationAsync(apps);
    }

    private async void OnUpdateSelectedCommandExecuted()
    {
        var apps = GetSelectedApps(ApplicationPredicates.AppsToUpdatePredicate).OfType<InstalledApplicationViewModel>().ToList();
        await InstalledTab.UpdateApplicationAsync(apps);
    }

    private async void OnUninstallSelectedCommandExecuted()
    {
        // The rows of either tab are uninstalled through their "My Apps" entry.
        var apps = GetSelectedApps(app => true)
            .Select(app => InstalledTab.GetApp<InstalledApplicationViewModel>(app.Name))
            .Where(app => app != null)
            .ToList();
        if (apps.Count > 0)
        {
            await InstalledTab.UninstallApplicationAsync(apps);
        }
    }

    private async void OnRescanCommandExecuted()
    {
        await LoadApplicationsAsync();
    }

    private async void OnStartUpdaterCommandExecuted()
    {
        var technicalSettings = SettingsManager.GetTechnicalSettings();
        updatingApps = InstalledTab.GetApps<InstalledApplicationViewModel>()
            .Where(app => app.Status == Status.OutDated && app.IsAutoScanEnabled && (app.IsAutoUpdateEnabled || technicalSettings.IsAutoUpdateForAllApps)
                          && app.OperationStatus == OperationStatus.Idle)
            .ToList();

        if (updatingApps.Count == 0)
        {
            return;
        }

        Sidebar.BeginUpdating();
        InvalidateSidebarCommands();

        if (SettingsManager.GetAppearanceSettings().IsMinimizedWhenUpdating)
        {
            trayManager.ShowOnTray(GetLocalized("Dialogs_TrayUpdating_Message"));
        }

        try
        {
            await InstalledTab.UpdateApplicationAsync(updatingApps);
        }
        finally
        {
            Sidebar.EndUpdating();
            InvalidateSidebarCommands();
            UpdateSummary();
        }
    }

    private void OnCancelUpdaterCommandExecuted()
    {
        foreach (var app in updatingApps.Where(app => app.CancelCommand.CanExecute(null)))
        {
            app.CancelCommand.Execute(null);
        }
    }

    #endregion

    #region Event handlers

    private void OnApplicationInstalled(LibraryApplicationViewModel app)
    {
        applicationManager.HandleAppInstall(app.AppModel);
        RefreshInstalledApps();
    }

    private void OnApplicationDownloaded(ApplicationDownloaded args)
    {
        if (args.App is LibraryApplicationViewModel app)
        {
            applicationManager.HandleAppDownload(app.AppModel, args);
            RefreshInstalledApps();
        }
    }

    private async void OnApplicationRemoved(ApplicationRemoved args)
    {
        applicationManager.HandleAppUninstall(args.RemovedApps.ToArray());
        // The uninstaller names apps by their registry display name, not the catalog name, so the
        // lists are read anew.
        await LoadApplicationsAsync();
    }

    private void OnProgressChanged(ProgressChanged args)
    {
        InstalledTab.InvalidateCommands();
        LibraryTab.InvalidateCommands();

        if (args.Status is InstallationStatus.Installed or InstallationStatus.Failed or InstallationStatus.Cancelled)
        {
            UpdateSummary();
        }
    }

    private void OnLocalizationChanged(LocalizationChanged args)
    {
        InstalledTab.OnLocalizationChanged();
        LibraryTab.OnLocalizationChanged();
        UpdateSummary();
    }

    #endregion

    #region Private methods

    protected override async void OnLoad()
    {
        if (IsLoaded)
        {
            return;
        }

        try
        {
            await LoadApplicationsAsync();

            if (reminder.IsReminderEnabled())
            {
                reminder.ShowSchedulerReminder();
            }

            if (SettingsManager.GetTechnicalSettings().IsAutoUpdateOnOpen || CommandArgs.IsAuto())
            {
                OnStartUpdaterCommandExecuted();
            }
        }
        catch (Exception e)
        {
            Logger.LogError("Failed to open the Apps screen", e);
        }
        finally
        {
            IsLoaded = true;
        }
    }

    private async Task LoadApplicationsAsync()
    {
        try
        {
            ShowBusyIndicator("Apps loading", GetLocalized("AppsView_Busy_Content"));

            var metadata = await applicationService.GetApplicationMetadataAsync(configuration.GetSecret());
            await Task.Run(() => applicationManager.InitializeApps(metadata));

            Sidebar.SidebarInfo.DefinitionDate = metadata.VersionDate;
            Sidebar.SidebarInfo.WorkstationInfo ??= await Task.Run(() => WorkstationInfo.GetInfo());
            LibraryTab.Update(applicationManager.GetApps(AppLibraryKey));
            RefreshInstalledApps();
        }
        catch (Exception e)
        {
            Logger.LogError("Failed to load the application catalog", e);
            DialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToPerformOperation_MessageFormat"), e.Message));
        }
        finally
        {
            HideBusyIndicator();
        }
    }

    /// <summary>
    /// Installs, downloads and removals change the rows of "My Apps" only; the library rows keep
    /// their objects and show their new status themselves.
    /// </summary>
    private void RefreshInstalledApps()
    {
        InstalledTab.Update(applicationManager.GetApps(MyAppsKey));
        LibraryTab.InvalidateCommands();
        UpdateSummary();

        // Set anew so that CommandButtonBehavior listens to the rows just handed over.
        SelectedTab = null;
        SelectedTab = SelectedTabIndex == 0 ? InstalledTab : LibraryTab;
    }

    private void UpdateSummary()
    {
        var installedApps = InstalledTab.GetApps<InstalledApplicationViewModel>();
        var summary = Sidebar.SummaryInfo;

        summary.TotalApps = installedApps.Count;
        summary.AppsUpToDate = installedApps.Count(app => app.Status == Status.UpToDate);
        summary.AppsToUpdate = installedApps.Count(app => app.Status == Status.OutDated && app.IsAutoScanEnabled);
        summary.AppsToInstall = LibraryTab.GetApps<LibraryApplicationViewModel>().Count(app => app.Status == InstallationStatus.NotInstalled);
        summary.IsAllUpToDate = summary.AppsToUpdate == 0;
        summary.Summary = string.Format(GetLocalized("AppsView_Sidebar_SummaryFormat"), summary.TotalApps, summary.AppsUpToDate, summary.AppsToUpdate);
    }

    private IEnumerable<ApplicationViewModelBase> GetSelectedApps(Func<ApplicationViewModelBase, bool> predicate)
    {
        return SelectedTab.Apps.Where(app => app.IsSelected && !app.IsHidden && predicate(app)).ToList();
    }

    private void InvalidateSidebarCommands()
    {
        rescanCommand.RaiseCanExecuteChanged();
        startUpdaterCommand.RaiseCanExecuteChanged();
    }

    #endregion
}
