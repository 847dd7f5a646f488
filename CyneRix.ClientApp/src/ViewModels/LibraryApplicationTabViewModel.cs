/*
 * Runs the app library tab: it holds the library app view models, filters and sorts them through
 * the inherited collection view, and starts installs by turning each app into install arguments
 * for the installer pipeline. Progress comes back through a per-app Progress callback. The
 * callback updates the app, republishes it as a ProgressChanged event and, on completion states,
 * checks the install against the registry before publishing installed or downloaded events.
 * Auto-install toggles write one registry value per app. Settings changes and reinstall requests
 * arrive through event subscriptions made in the constructor, and a grouping or theme change
 * rebuilds the view through Update.
 */
using CyneRix.ClientApp.Events;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Helper;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Resources.ApplicationsView;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.ClientApp.ViewModels.ApplicationViewModels;
using CyneRix.ClientApp.ViewModels.TabViewModels;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;

namespace CyneRix.ClientApp.ViewModels;

public class LibraryApplicationTabViewModel : TabViewModelBase
{
    #region Fields

    /// <summary>
    /// Single and batch installs both end by handing their install arguments to this queue.
    /// </summary>
    private readonly IInstallerPipeline pipeline;
    private readonly IRegistryManager registryManager;
    /// <summary>
    /// Replaced wholesale on every Update; GetApp, GetApps and the settings-triggered rebuild read
    /// it, so lookups before the first Update find nothing.
    /// </summary>
    private List<LibraryApplicationViewModel> apps = [];
    private ICommand selectedCategoryCommand;
    private ICommand installCommand;
    private ICommand toggleAutoInstallCommand;
    private ICommand batchToggleAutoInstallCommand;

    #endregion

    #region Constructors

    public LibraryApplicationTabViewModel(IInstallationManager installationManager, IRegistryManager registryManager, IInstallerPipeline installerPipeline)
    {
        this.registryManager = registryManager;
        pipeline = installerPipeline;

        // Subscriptions are made at construction, so these handlers can run before the first
        // Update has filled the app list.
        EventAggregator.GetEvent<SettingsChanged>().Subscribe(OnSettingsChangedHandler);
        EventAggregator.GetEvent<ApplicationReinstallRequest>().Subscribe(OnApplicationReinstallRequest);
    }

    #endregion

    #region Properties

    public override string Name => "App Library";
    public string DisplayName => ApplicationsView.AppsView_Tabs_AppsLibrary;
    public CategoriesViewModel CategoriesProxy { get; } = new();
    public ListSortDirection? SortDirection { get; set; }
    /// <summary>
    /// Combined with the installer file name to report where a downloaded app landed; refreshed in
    /// LoadSettings and on every settings change.
    /// </summary>
    private string DownloadPath { get; set; }
    /// <summary>
    /// Last theme seen, compared in the settings handler to decide whether the view must be
    /// rebuilt.
    /// </summary>
    private string ActualTheme { get; set; }
    public bool IsGroupByCategory { get; set; }
    /// <summary>
    /// Changing category only reapplies the current search and filters, which makes OnFilter run
    /// again against the newly selected category.
    /// </summary>
    public ICommand SelectedCategoryCommand => selectedCategoryCommand ??= new DelegateCommand(() => ApplyAppsFilter(SearchQuery, ActiveFilters));
    /// <summary>
    /// Enabled only for a non-null app whose status is NotInstalled or Failed, and never while
    /// selection mode is on.
    /// </summary>
    public ICommand InstallCommand => installCommand ??= new RelayCommand<LibraryApplicationViewModel>(OnInstallCommandExecuted, args => args is { Status: InstallationStatus.NotInstalled or InstallationStatus.Failed } && !IsSelectionMode);
    public ICommand ToggleAutoInstallCommand => toggleAutoInstallCommand ??= new RelayCommand<LibraryApplicationViewModel>(OnToggleAutoInstallCommandExecuted, args => args != null && !args.IsBusy && !args.IsPortable && !IsSelectionMode);
    /// <summary>
    /// The command parameter is the target state, applied to every selected app that is not hidden.
    /// </summary>
    public ICommand BatchToggleAutoInstallCommand => batchToggleAutoInstallCommand ??= new RelayCommand<bool>(state => UpdateAutoInstallState(GetSelectedApps(), state), b => IsSelectionEnabled && IsSelectionMode);

    #endregion


    #region Event Handlers

    private void OnInstallCommandExecuted(LibraryApplicationViewModel libraryAppViewModel)
    {
        try
        {
            // A fresh cancellation token is created for each install request before its arguments
            // are built.
            libraryAppViewModel.GenerateCancelationToken();
            var technicalSettings = SettingsManager.GetTechnicalSettings();
            var downloadSettings = SettingsManager.GetDownloadSettings();

            var commandArgs = libraryAppViewModel.GenerateInstallCommandArgs(technicalSettings, downloadSettings, GetProgress(libraryAppViewModel));
            pipeline.Enqueue(commandArgs);
        }
        catch (Exception ex)
        {
            // Failures are logged and swallowed, so the command never throws back into the UI.
            Logger.LogException(ex);
        }
    }

    private void ReportProgress(LibraryApplicationViewModel app, InstallationStatus status, ProgressArgs progress)
    {
        // The app's own state is updated first, then the same status and progress are broadcast
        // for other listeners.
        app.SetProgress(status, LayoutMode, progress);
        EventAggregator.GetEvent<ProgressChanged>().Publish(new()
        {
            AppName = app.Name,
            ProgressArgs = progress,
            LayoutMode = LayoutMode,
            Status = status,
        });
    }

    private void OnToggleAutoInstallCommandExecuted(LibraryApplicationViewModel app)
    {
        // Flips the app's current flag, reusing the batch path with a one-item list.
        UpdateAutoInstallState(new List<LibraryApplicationViewModel> { app }, !app.IsAutoInstallEnabled);
    }

    #endregion

    #region Public Methods
    public async Task InstallApplicationAsync(IEnumerable<LibraryApplicationViewModel> apps, CancellationToken cancellationToken = default)
    {
        try
        {
            var technicalSettings = SettingsManager.GetTechnicalSettings();
            var downloadSettings = SettingsManager.GetDownloadSettings();

            // The restore point is attempted before anything is queued; the finally block commits
            // it even if queuing throws.
            await TryCreateRestorePointWhenEnabledAsync("Batch Apps Install");

            // Select is lazy, so tokens and arguments are only generated when ToArray runs below,
            // once per app.
            var commandArgsList = apps.Select(app =>
            {
                app.GenerateCancelationToken();
                return app.GenerateInstallCommandArgs(technicalSettings, downloadSettings, GetProgress(app));
            });

            await pipeline.EnqueueAsync(commandArgsList.ToArray());

            // Reached only when queuing succeeded; an exception skips telemetry but still commits
            // the restore point.
            SendTelemetryForProcessedApps("Batch Install", "UI");
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
        }
        finally
        {
            await TryCommitRestorePointWhenCreatedAsync();
        }
    }

    private Progress<(InstallationStatus status, ProgressArgs progress)> GetProgress(LibraryApplicationViewModel app)
    {
        // Progress<T> captures the current synchronization context when it is created and posts
        // each report there when one exists.
        return new Progress<(InstallationStatus status, ProgressArgs progress)>(p =>
        {
            // Once an app is cancelled, later reports are dropped, so they cannot overwrite its
            // progress or trigger completion events.
            if (app.IsCancelled)
            {
                return;
            }

            ReportProgress(app, p.status, p.progress);
            // Runs after every report; it switches on the app's Status property, not on the
            // reported status.
            NotifyOnComplete(app);
        });
    }

    private void UpdateAutoInstallState(IEnumerable<LibraryApplicationViewModel> apps, bool state)
    {
        foreach (var libraryAppViewModel in apps)
        {
            // Portable apps are skipped entirely: neither the flag nor the registry changes.
            if (!libraryAppViewModel.IsPortable)
            {
                libraryAppViewModel.IsAutoInstallEnabled = state;
                // The stored value is inverted: enabled auto-install writes "0", disabled writes
                // "1". For example, an app named Foo with a null VelverenInternalName, once
                // enabled, writes Manual_Install_Foo = "0".
                var command = new RegistryUpdateCommand("SOFTWARE\\RallaTix\\Options", [new("Manual_Install_" + (libraryAppViewModel.VelverenInternalName ?? libraryAppViewModel.Name), libraryAppViewModel.IsAutoInstallEnabled ? "0" : "1"),]);
                registryManager.UpdateRegistry(command);
            }
        }
    }

    private IEnumerable<LibraryApplicationViewModel> GetSelectedApps()
    {
        // Yields an empty list when there is no view; ToList materializes the result so it
        // reflects selection at this moment.
        return AppsViewSource?.View?
            .OfType<LibraryApplicationViewModel>()
            .Where(app => app.IsSelected && !app.IsHidden)
            .ToList() ?? [];
    }

    public override void Update(IEnumerable<ApplicationViewModelBase> applications, List<SortDescription> sortDescriptions = null, List<GroupDescription> groupDescriptions = null)
    {
        // Cast throws if any item is not a LibraryApplicationViewModel.
        apps = applications.Cast<LibraryApplicationViewModel>().ToList();
        // Missing appearance settings are treated as ungrouped.
        IsGroupByCategory = SettingsManager.GetAppearanceSettings()?.IsGroupAppsLibrary ?? false;
        if (IsGroupByCategory)
        {
            // Categories are rebuilt from the new list only in grouped mode; both modes fall back
            // to Name ascending when no sort was saved.
            CategoriesProxy.InitializeCategories(this.apps);
            sortDescriptions = SortDescriptors ?? [new("Name", ListSortDirection.Ascending),];
        }
        else
        {
            sortDescriptions = SortDescriptors ?? [new("Name", ListSortDirection.Ascending),];
        }

        base.Update(applications, sortDescriptions, groupDescriptions);
        UpdateTotalAppsCount();
        // Commands are re-queried so their enabled state matches the new items.
        ToggleAutoInstallCommand.RaiseCanExecuteChanged();
        RaisePropertyChanged(nameof(IsGroupByCategory));
        RaisePropertyChanged(nameof(SortDirection));
        RaisePropertyChanged(nameof(CategoriesProxy));
    }

    protected override void LoadSettings()
    {
        base.LoadSettings();
        var appearanceSettings = SettingsManager.GetAppearanceSettings();
        DownloadPath = SettingsManager.GetDownloadSettings().CacheLocation;
        IsGroupByCategory = appearanceSettings.IsGroupAppsLibrary;
        ActualTheme = appearanceSettings.Theme;
    }

    protected override void OnFilter(object sender, FilterEventArgs e)
    {
        // Ungrouped mode uses the inherited filtering; the category and search logic below applies
        // only when grouped.
        if (!IsGroupByCategory)
        {
            base.OnFilter(sender, e);
            return;
        }

        var showApp = true;
        var appModel = e.Item as ApplicationViewModelBase;
        var filter = CategoriesProxy?.SelectedCategory?.Filter;

        // Apply category filter first
        if (!string.Equals(filter, "All Apps", StringComparison.OrdinalIgnoreCase) && !string.Equals(filter, appModel.Category, StringComparison.OrdinalIgnoreCase))
        {
            e.Accepted = false;
            return;
        }

        // Apply search query filter if set
        if (!string.IsNullOrWhiteSpace(SearchQuery))
        {
            var appName = appModel?.Name ?? string.Empty;
            // Case-insensitive substring match: the query "dit" accepts an app named "Editor".
            if (!appName.ToUpperInvariant().Contains(SearchQuery.ToUpperInvariant()))
            {
                showApp = false;
            }
        }

        e.Accepted = showApp;
    }

    private void NotifyOnComplete(LibraryApplicationViewModel libraryApplicationModel)
    {
        // Only these three cases act; any other status leaves the app untouched.
        switch (libraryApplicationModel.Status)
        {
            // The guard runs the registry check, and a failed check resets the status to
            // NotInstalled, so no event is published.
            case InstallationStatus.Installed when VerifyAppInstalled(libraryApplicationModel):
                ProcessedApps.Add(libraryApplicationModel);
                EventAggregator.GetEvent<ApplicationInstalled>().Publish(libraryApplicationModel);
                break;
            case InstallationStatus.Downloaded when VerifyAppInstalled(libraryApplicationModel):
                EventAggregator.GetEvent<ApplicationDownloaded>().Publish(new()
                {
                    App = libraryApplicationModel,
                    DownloadedAppPath = Path.Combine(DownloadPath, Path.GetFileName(libraryApplicationModel.InstallUrl))
                });
                break;
            case InstallationStatus.Cancelled:
                libraryApplicationModel.OnCancelOperation();
                libraryApplicationModel.IsBusy = false;
                break;
        }
    }

    /// <summary>
    /// Has a side effect: a failed check downgrades the app's status to NotInstalled.
    /// </summary>
    private bool VerifyAppInstalled(LibraryApplicationViewModel libraryApplicationViewModel)
    {
        if (!ModelHelper.VerifyApplicationInstalled(registryManager, libraryApplicationViewModel))
        {
            libraryApplicationViewModel.Status = InstallationStatus.NotInstalled;
            return false;
        }

        return true;
    }

    public override T GetApp<T>(string appName)
    {
        // Exact, case-sensitive name match; null when no app matches or it is not a T.
        return apps.Find(x => string.Equals(x.Name, appName)) as T;
    }

    public override List<T> GetApps<T>()
    {
        // Returns the internal list itself when T is LibraryApplicationViewModel; for any other T,
        // the as cast yields null.
        return apps as List<T>;
    }

    public override void Sort(ListSortDirection? direction)
    {
        if (AppsViewSource?.View == null)
        {
            return;
        }

        var itemsView = AppsViewSource.View;
        itemsView.SortDescriptions.Clear();

        if (!direction.HasValue)
        {
            // A null direction still sorts by Name ascending, but SortDirection stays null, so the
            // UI shows no explicit direction.
            itemsView.SortDescriptions.Add(new("Name", ListSortDirection.Ascending));
        }
        else
        {
            itemsView.SortDescriptions.Add(new("Name", direction.Value));
        }

        itemsView.Refresh();
        // Saved so the next Update reuses this sort instead of the default.
        SortDescriptors = itemsView.SortDescriptions.ToList();
        SortDirection = direction;
        RaisePropertyChanged(nameof(SortDirection));
    }

    protected override void InvalidateSortDescriptors()
    {
        if (AppsViewSource?.View == null)
        {
            return;
        }

        var itemsView = AppsViewSource.View;
        itemsView.SortDescriptions.Clear();
        itemsView.SortDescriptions.Add(new("Name", ListSortDirection.Ascending));
        itemsView.Refresh();
        // Clearing the saved descriptors makes the next Update fall back to the default Name
        // ascending sort.
        SortDescriptors = null;
        SortDirection = null;
        RaisePropertyChanged(nameof(SortDirection));
    }

    private void OnApplicationReinstallRequest(ApplicationReinstallRequest request)
    {
        // An unknown name throws, and the exception leaves the event handler.
        LibraryApplicationViewModel libraryApp = GetApp<LibraryApplicationViewModel>(request.ApplicationName) ?? throw new InvalidOperationException($"App {request.ApplicationName} was not found in application catalog.");
        // The request's silent-install flag replaces the app's flag in memory only; unlike the
        // toggle commands, nothing is written to the registry.
        libraryApp.IsAutoInstallEnabled = request.UseSilentInstall;
        OnInstallCommandExecuted(libraryApp);
    }

    private void OnSettingsChangedHandler(SettingsChanged args)
    {
        DownloadPath = SettingsManager.GetDownloadSettings().CacheLocation;
        var appearanceSettings = SettingsManager.GetAppearanceSettings();
        // Compared against the old values, which are only overwritten below. Update reads the
        // grouping setting itself, so the rebuild already uses the new layout.
        var layoutChanged = appearanceSettings.IsGroupAppsLibrary != IsGroupByCategory || !string.Equals(ActualTheme, appearanceSettings.Theme);
        if (layoutChanged)
        {
            Update(apps);
            ApplyAppsFilter(SearchQuery, ActiveFilters);
        }

        IsGroupByCategory = appearanceSettings.IsGroupAppsLibrary;
        RaisePropertyChanged(nameof(IsGroupByCategory));
        ActualTheme = appearanceSettings.Theme;
    }

    public override List<T> GetSelectedApps<T>()
    {
        IEnumerable<LibraryApplicationViewModel> items = this.AppsViewSource?.View?.OfType<LibraryApplicationViewModel>() ?? [];
        // Unlike the private overload, this includes hidden apps.
        return items.Where(app => app.IsSelected).ToList() as List<T>;
    }
    #endregion

    public override void InvalidateCommands()
    {
        InstallCommand?.RaiseCanExecuteChanged();
        ToggleAutoInstallCommand?.RaiseCanExecuteChanged();
    }

    public override void OnLocalizationChanged()
    {
        // DisplayName comes from localized resources, so only a change notification is needed to
        // refresh it.
        RaisePropertyChanged(nameof(DisplayName));
    }
}
