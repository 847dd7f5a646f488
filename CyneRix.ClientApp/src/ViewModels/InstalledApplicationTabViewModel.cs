/*
 * The "My Apps" tab: the installed applications that match the catalog, grouped as up to date,
 * outdated or ignored. An update goes through ModelExtension.GenerateInstallCommandArgs, which for
 * an installed app asks to close its running processes first (skipped when the technical setting
 * closes them automatically), and then through the installer pipeline. Progress is published as
 * ProgressChanged, which each row listens to. The scan, silent-install and auto-update switches are
 * kept in HKLM SOFTWARE\RallaTix\Options as DisableAutoCheck_, Manual_Install_ and Skip_ values,
 * "0" meaning on, the way IRegistryManagerExtensions reads them back.
 */
using CyneRix.ClientApp.Events;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Helper;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Popups;
using CyneRix.ClientApp.Resources.ApplicationsView;
using CyneRix.ClientApp.Services.Extensions;
using CyneRix.ClientApp.Services.Interfaces;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Data;
using System.Windows.Input;

namespace CyneRix.ClientApp.ViewModels;

public class InstalledApplicationTabViewModel : TabViewModelBase
{
    #region Fields

    private const string OptionsNode = "SOFTWARE\\RallaTix\\Options";

    private readonly IInstallationManager installationManager;
    private readonly IRegistryManager registryManager;
    private readonly IInstallerPipeline pipeline;
    private List<InstalledApplicationViewModel> apps = [];
    private RelayCommand<InstalledApplicationViewModel> updateCommand;
    private RelayCommand<InstalledApplicationViewModel> reinstallCommand;
    private RelayCommand<InstalledApplicationViewModel> openWebPageCommand;
    private RelayCommand<InstalledApplicationViewModel> toggleAutoScanCommand;
    private RelayCommand<InstalledApplicationViewModel> toggleAutoInstallCommand;
    private RelayCommand<InstalledApplicationViewModel> toggleAutoUpdateCommand;
    private RelayCommand<bool> batchToggleAutoScanCommand;
    private RelayCommand<bool> batchToggleAutoInstallCommand;
    private RelayCommand<bool> batchToggleAutoUpdateCommand;

    #endregion

    #region Constructors

    public InstalledApplicationTabViewModel(IInstallationManager installationManager, IRegistryManager registryManager, IInstallerPipeline installerPipeline)
    {
        this.installationManager = installationManager;
        this.registryManager = registryManager;
        pipeline = installerPipeline;
    }

    #endregion

    #region Properties

    public override string Name => "My Apps";
    public string DisplayName => ApplicationsView.AppsView_Tabs_MyApps;
    public ListSortDirection? SortDirection { get; set; }
    public ICommand UpdateCommand => updateCommand ??= new RelayCommand<InstalledApplicationViewModel>(OnUpdateCommandExecuted, app => app?.IsOutdated == true && !IsSelectionMode);
    public ICommand ReinstallCommand => reinstallCommand ??= new RelayCommand<InstalledApplicationViewModel>(OnReinstallCommandExecuted, app => app is { OperationStatus: OperationStatus.Idle } && !IsSelectionMode);
    public ICommand OpenWebPageCommand => openWebPageCommand ??= new RelayCommand<InstalledApplicationViewModel>(OnOpenWebPageCommandExecuted, app => !string.IsNullOrWhiteSpace(app?.AboutUrl));
    public ICommand ToggleAutoScanCommand => toggleAutoScanCommand ??= new RelayCommand<InstalledApplicationViewModel>(app => UpdateAutoScanState([app], !app.IsAutoScanEnabled), app => app != null && !app.IsBusy && !IsSelectionMode);
    public ICommand ToggleAutoInstallCommand => toggleAutoInstallCommand ??= new RelayCommand<InstalledApplicationViewModel>(app => UpdateAutoInstallState([app], !app.IsAutoInstallEnabled), app => app != null && !app.IsBusy && !app.IsPortable && !IsSelectionMode);
    public ICommand ToggleAutoUpdateCommand => toggleAutoUpdateCommand ??= new RelayCommand<InstalledApplicationViewModel>(app => UpdateAutoUpdateState([app], !app.IsAutoUpdateEnabled), app => app != null && !app.IsBusy && app.IsAutoScanEnabled && !IsSelectionMode);
    public ICommand BatchToggleAutoScanCommand => batchToggleAutoScanCommand ??= new RelayCommand<bool>(state => UpdateAutoScanState(GetSelectedApps<InstalledApplicationViewModel>(), state), b => IsSelectionEnabled && IsSelectionMode);
    public ICommand BatchToggleAutoInstallCommand => batchToggleAutoInstallCommand ??= new RelayCommand<bool>(state => UpdateAutoInstallState(GetSelectedApps<InstalledApplicationViewModel>(), state), b => IsSelectionEnabled && IsSelectionMode);
    public ICommand BatchToggleAutoUpdateCommand => batchToggleAutoUpdateCommand ??= new RelayCommand<bool>(state => UpdateAutoUpdateState(GetSelectedApps<InstalledApplicationViewModel>(), state), b => IsSelectionEnabled && IsSelectionMode);

    #endregion

    #region Event Handlers

    private void OnUpdateCommandExecuted(InstalledApplicationViewModel app)
    {
        try
        {
            pipeline.Enqueue(GenerateUpdateArgs(app, true));
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
        }
    }

    private void OnReinstallCommandExecuted(InstalledApplicationViewModel app)
    {
        EventAggregator.GetEvent<ApplicationReinstallRequest>().Publish(new()
        {
            ApplicationName = app.Name,
            UseSilentInstall = app.IsAutoInstallEnabled,
        });
    }

    private void OnOpenWebPageCommandExecuted(InstalledApplicationViewModel app)
    {
        try
        {
            Process.Start(new ProcessStartInfo { FileName = app.AboutUrl, UseShellExecute = true });
        }
        catch (Exception ex)
        {
            Logger.LogError($"Failed to open url '{app.AboutUrl}' due to an error: {ex.Message}", ex);
        }
    }

    #endregion

    #region Public Methods

    public async Task UpdateApplicationAsync(IEnumerable<InstalledApplicationViewModel> apps)
    {
        try
        {
            await TryCreateRestorePointWhenEnabledAsync("Batch Apps Update");
            await pipeline.EnqueueAsync(apps.Select(app => GenerateUpdateArgs(app, false)).ToArray());

            SendTelemetryForProcessedApps("Batch Update", "UI");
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

    public async Task UninstallApplicationAsync(IEnumerable<InstalledApplicationViewModel> apps)
    {
        if (DialogService.ShowConfirmation<ConfirmationPopup>(ConfirmationArgs.UninstallerArgs) != true)
        {
            return;
        }

        var removedApps = new List<string>();
        foreach (var app in apps.ToList())
        {
            try
            {
                app.IsBusy = true;

                // A portable app is removed by deleting its file and its RallaTixPortableApps key.
                var portableEntry = app.IsPortable ? registryManager.GetRegistryObject(RegistryQuery.PortableAppsQuery, ro => ApplicationMatcher.MatchPortable(ro, app)) : null;
                await installationManager.UninstallApplicationAsync(new UninstallCommandArgs
                {
                    Name = app.Name,
                    UninstallArgs = portableEntry?.Get("AppPath", string.Empty) ?? app.UninstallArgs,
                    IsPortable = app.IsPortable,
                }, CancellationToken.None);

                if (portableEntry != null)
                {
                    registryManager.RemovePortableApp(portableEntry, SettingsManager.GetDownloadSettings().PortablesLocation);
                }

                if (!ModelHelper.VerifyApplicationInstalled(registryManager, app))
                {
                    removedApps.Add(app.Name);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError($"[{app.Name}]: Failed to uninstall the application due to an error {ex.Message}.", ex);
            }
            finally
            {
                app.IsBusy = false;
            }
        }

        if (removedApps.Count > 0)
        {
            EventAggregator.GetEvent<ApplicationRemoved>().Publish(new ApplicationRemoved { RemovedApps = removedApps });
        }
    }

    public override void Update(IEnumerable<ApplicationViewModelBase> applications, List<SortDescription> sortDescriptions = null, List<GroupDescription> groupDescriptions = null)
    {
        // Each row follows ProgressChanged itself, so the old rows stop listening and the new ones
        // start.
        apps.ForEach(app => app.UnsubscribeEvents());
        apps = applications.Cast<InstalledApplicationViewModel>().ToList();
        apps.ForEach(app => app.SubscribeToEvents());

        sortDescriptions = SortDescriptors ?? [new("Name", ListSortDirection.Ascending),];
        groupDescriptions ??= [new PropertyGroupDescription(nameof(InstalledApplicationViewModel.Group)),];

        base.Update(applications, sortDescriptions, groupDescriptions);
        UpdateTotalAppsCount();
        InvalidateCommands();
        RaisePropertyChanged(nameof(SortDirection));
    }

    public override T GetApp<T>(string appName)
    {
        return apps.Find(x => string.Equals(x.Name, appName)) as T;
    }

    public override List<T> GetApps<T>()
    {
        return apps as List<T>;
    }

    public override List<T> GetSelectedApps<T>()
    {
        IEnumerable<InstalledApplicationViewModel> items = AppsViewSource?.View?.OfType<InstalledApplicationViewModel>() ?? [];
        return items.Where(app => app.IsSelected && !app.IsHidden).ToList() as List<T>;
    }

    public override void Sort(ListSortDirection? direction)
    {
        if (AppsViewSource?.View == null)
        {
            return;
        }

        var itemsView = AppsViewSource.View;
        itemsView.SortDescriptions.Clear();
        itemsView.SortDescriptions.Add(new("Name", direction ?? ListSortDirection.Ascending));
        itemsView.Refresh();
        SortDescriptors = itemsView.SortDescriptions.ToList();
        SortDirection = direction;
        RaisePropertyChanged(nameof(SortDirection));
    }

    public override void InvalidateCommands()
    {
        updateCommand?.RaiseCanExecuteChanged();
        reinstallCommand?.RaiseCanExecuteChanged();
        openWebPageCommand?.RaiseCanExecuteChanged();
        toggleAutoScanCommand?.RaiseCanExecuteChanged();
        toggleAutoInstallCommand?.RaiseCanExecuteChanged();
        toggleAutoUpdateCommand?.RaiseCanExecuteChanged();
        batchToggleAutoScanCommand?.RaiseCanExecuteChanged();
        batchToggleAutoInstallCommand?.RaiseCanExecuteChanged();
        batchToggleAutoUpdateCommand?.RaiseCanExecuteChanged();
    }

    public override void OnLocalizationChanged()
    {
        RaisePropertyChanged(nameof(DisplayName));
    }

    #endregion

    #region Private Methods

    protected override void InvalidateSortDescriptors()
    {
        // Back to the name order, with no user sort kept.
        Sort(null);
        SortDescriptors = null;
    }

    /// <summary>
    /// A single update may create its own restore point; a batch makes one for all. Running
    /// processes of the app are closed without asking when the technical settings say so.
    /// </summary>
    private InstallCommandArgs GenerateUpdateArgs(InstalledApplicationViewModel app, bool singleOperation)
    {
        app.GenerateCancelationToken();
        var technicalSettings = SettingsManager.GetTechnicalSettings();
        return app.GenerateInstallCommandArgs(technicalSettings, SettingsManager.GetDownloadSettings(), GetProgress(app), technicalSettings.IsAutoAppsCloseBeforeUpdate, singleOperation);
    }

    private Progress<(InstallationStatus status, ProgressArgs progress)> GetProgress(InstalledApplicationViewModel app)
    {
        return new Progress<(InstallationStatus status, ProgressArgs progress)>(p =>
        {
            if (app.IsCancelled)
            {
                return;
            }

            // The row is marked up to date before the event, so listeners count it as updated.
            NotifyOnComplete(app, p.status);
            EventAggregator.GetEvent<ProgressChanged>().Publish(new()
            {
                AppName = app.Name,
                ProgressArgs = p.progress,
                LayoutMode = LayoutMode,
                Status = p.status,
            });
        });
    }

    private void NotifyOnComplete(InstalledApplicationViewModel app, InstallationStatus status)
    {
        switch (status)
        {
            case InstallationStatus.Installed when ModelHelper.VerifyApplicationInstalled(registryManager, app):
                app.SetAppUpToDate();
                app.InitStatus = Status.UpToDate;
                ProcessedApps.Add(app);
                AppsViewSource?.View?.Refresh();
                break;
            case InstallationStatus.Cancelled:
                app.OnCancelOperation();
                app.IsBusy = false;
                break;
        }

        InvalidateCommands();
    }

    private void UpdateAutoScanState(IEnumerable<InstalledApplicationViewModel> apps, bool state)
    {
        foreach (var app in apps)
        {
            app.IsAutoScanEnabled = state;
            WriteOptionFlag(app, "DisableAutoCheck", state);
        }

        // The rows move between the outdated, up-to-date and ignored groups.
        AppsViewSource?.View?.Refresh();
        UpdateTotalAppsCount();
        InvalidateCommands();
    }

    private void UpdateAutoInstallState(IEnumerable<InstalledApplicationViewModel> apps, bool state)
    {
        foreach (var app in apps.Where(app => !app.IsPortable))
        {
            app.IsAutoInstallEnabled = state;
            WriteOptionFlag(app, "Manual_Install", state);
        }
    }

    private void UpdateAutoUpdateState(IEnumerable<InstalledApplicationViewModel> apps, bool state)
    {
        foreach (var app in apps)
        {
            app.IsAutoUpdateEnabled = state;
            WriteOptionFlag(app, "Skip", state);
        }
    }

    private void WriteOptionFlag(ApplicationViewModelBase app, string flagName, bool isEnabled)
    {
        var command = new RegistryUpdateCommand(OptionsNode, [new(flagName + "_" + (app.VelverenInternalName ?? app.Name), isEnabled ? "0" : "1"),]);
        registryManager.UpdateRegistry(command);
    }

    #endregion
}
