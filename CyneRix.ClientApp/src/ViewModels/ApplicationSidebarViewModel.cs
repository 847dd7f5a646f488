/*
 * Holds the state and commands behind the application sidebar: machine and definition info,
 * application counts, rotating call-to-action banners, and a command bar for the download folders.
 * ApplicationSidebarViewModel receives its info objects and the rescan, start-updater and
 * cancel-updater commands from its caller, and builds its own CommandBar. IsUpdaterStarted is
 * switched by BeginUpdating and EndUpdating, and each real change refreshes the cancel command's
 * enabled state. CommandBar reads and writes download settings through the settings manager, then
 * announces changes with a SettingsChanged event. BannersInfo keeps a wrapping banner index and
 * reports banner clicks and closes to telemetry.
 */
using CyneRix.ClientApp.Controls;
using CyneRix.ClientApp.Events;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using CyneRix.Core.Settings.Models;
using CyneRix.Core.System;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CyneRix.ClientApp.ViewModels {
    /// <summary>
    /// Application sidebar viewmodel.
    /// </summary>
    public class ApplicationSidebarViewModel : BaseViewModel {

        /// <summary>
        /// Backing field for IsUpdaterStarted; it starts false, so the constructor's first
        /// assignment triggers the change callback only when true is passed in.
        /// </summary>
        private bool isUpdaterStarted = false;

        /// <summary>
        /// The setter is private, so only the constructor, BeginUpdating and EndUpdating change it,
        /// and the callback runs only when the value really changes.
        /// </summary>
        public bool IsUpdaterStarted {
            get { return isUpdaterStarted; }
            private set => SetProperty(ref isUpdaterStarted, value, () => {
                CancelUpdaterCommand.RaiseCanExecuteChanged();
            });
        }

        public BannersInfo BannersInfo { get; set; }

        public SidebarInfo SidebarInfo { get; set; }

        public ApplicationSummaryInfo SummaryInfo { get; set; }

        /// <summary>
        /// Created once in the constructor and never replaced, so bindings to its folder paths and
        /// commands stay on the same instance.
        /// </summary>
        public CommandBar CommandBar { get; private set; }

        /// <summary>
        /// Rescan command.
        /// </summary>
        public ICommand RescanCommand { get; set; }

        /// <summary>
        /// Start updater command.
        /// </summary>
        public ICommand StartUpdaterCommand { get; set; }

        /// <summary>
        /// Cancel updater command.
        /// </summary>
        public ICommand CancelUpdaterCommand { get; set; }

        /// <summary>
        /// Ctor.
        /// </summary>
        public ApplicationSidebarViewModel(SidebarInfo sidebarInfo, ApplicationSummaryInfo applicationSummaryInfo, BannersInfo bannersInfo, bool isUpdaterStarted, ICommand rescanCommand, ICommand startUpdaterCommand, ICommand cancelUpdaterCommand) {
            SidebarInfo = sidebarInfo;
            SummaryInfo = applicationSummaryInfo;
            BannersInfo = bannersInfo;
            RescanCommand = rescanCommand;
            StartUpdaterCommand = startUpdaterCommand;
            CancelUpdaterCommand = cancelUpdaterCommand;
            // Assigned after CancelUpdaterCommand, because passing true runs the change callback,
            // which calls RaiseCanExecuteChanged on that command.
            IsUpdaterStarted = isUpdaterStarted;
            // Gives the command bar the settings manager, dialog service and event aggregator this
            // view model exposes, so folder changes go through the same services.
            CommandBar = new CommandBar(SettingsManager, DialogService, EventAggregator);
        }

        /// <summary>
        /// Begin updating.
        /// </summary>
        public void BeginUpdating() {
            // Calling this again while already started changes nothing and raises no
            // notifications.
            IsUpdaterStarted = true;
        }

        /// <summary>
        /// End updating.
        /// </summary>
        public void EndUpdating() {
            IsUpdaterStarted = false;
        }
    }

    /// <summary>
    /// Bindable holder for the workstation details and the definition date text shown in the
    /// sidebar.
    /// </summary>
    public class SidebarInfo : BindableBase {

        private WorkstationInfo workstationInfo;
        private string definitionDate;

        /// <summary>
        /// Gets the workstation info.
        /// </summary>
        public WorkstationInfo WorkstationInfo {
            get => workstationInfo;
            set => SetProperty(ref workstationInfo, value);
        }

        /// <summary>
        /// Gets the definition date.
        /// </summary>
        public string DefinitionDate {
            get => definitionDate;
            set => SetProperty(ref definitionDate, value);
        }
    }

    /// <summary>
    /// Bindable counts of installed, to-update and up-to-date applications, plus a free-form
    /// summary text and an all-up-to-date flag.
    /// </summary>
    public class ApplicationSummaryInfo : BindableBase {

        private int appsToInstall;
        private int appsToUpdate;
        private int totalApps;
        private int appsUpToDate;
        private string summary;
        private bool isAllUpToDate;

        /// <summary>
        /// Gets the apps to install count.
        /// </summary>
        public int AppsToInstall { get => appsToInstall; set => SetProperty(ref appsToInstall, value); }

        /// <summary>
        /// Gets the apps to update count.
        /// </summary>
        public int AppsToUpdate { get => appsToUpdate; set => SetProperty(ref appsToUpdate, value); }

        /// <summary>
        /// Gets the total apps count.
        /// </summary>
        public int TotalApps { get => totalApps; set => SetProperty(ref totalApps, value); }

        /// <summary>
        /// Gets the up to date app count.
        /// </summary>
        public int AppsUpToDate { get => appsUpToDate; set => SetProperty(ref appsUpToDate, value); }

        public string Summary { get => summary; set => SetProperty(ref summary, value); }

        public bool IsAllUpToDate { get => isAllUpToDate; set => SetProperty(ref isAllUpToDate, value); }

        /// <summary>
        /// Computed on each read, for example AppsToUpdate 4 gives "Apps to Update 4"; its
        /// setter-backed counterpart raises no notification for this name.
        /// </summary>
        public string AppsToUpdateSummary => $"Apps to Update {AppsToUpdate}";

        public string AppsToInstallSummary => $"Apps to Install {AppsToInstall}";
    }

    /// <summary>
    /// Lets the user open or change the portables and cache folders kept in the download settings.
    /// </summary>
    public class CommandBar : BindableBase {
        private readonly ISettingsManager settingsManager;
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Reads the settings on every get, so after a change, raising PropertyChanged is enough
        /// for bindings to show the new path.
        /// </summary>
        public string PortablesFolder => settingsManager.GetDownloadSettings().PortablesLocation;

        public string CacheFolder => settingsManager.GetDownloadSettings().CacheLocation;

        public CommandBar(ISettingsManager settingsManager, IDialogService dialogService, IEventAggregator eventAggregator) {
            this.settingsManager = settingsManager;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Returns a new command on each read; the parameter is the folder to open.
        /// </summary>
        public ICommand OpenFolderCommand {
            get {
                return new DelegateCommand<string>((folder) => {
                    var startInfo = new System.Diagnostics.ProcessStartInfo("explorer.exe");
                    // A null or empty folder starts explorer.exe with no argument; ArgumentList
                    // passes the path as a single argument even if it has spaces.
                    if (!string.IsNullOrEmpty(folder)) {
                        startInfo.ArgumentList.Add(folder);
                    }
                    System.Diagnostics.Process.Start(startInfo);
                });
            }
        }

        public ICommand ChangeCacheFolderCommand => new DelegateCommand(OnChangeCacheFolderCommandExecuted);

        public ICommand ChangePortablesFolderCommand => new DelegateCommand(OnChangePortablesFolderCommandExecuted);

        /// <summary>
        /// Shows a folder dialog starting at the current portables path and saves the chosen folder
        /// into the download settings.
        /// </summary>
        private void OnChangePortablesFolderCommandExecuted() {
            string folder = dialogService.ShowFolderDialog(PortablesFolder);
            // A cancelled dialog or a folder that no longer exists leaves the settings untouched
            // and publishes nothing.
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) {
                return;
            }

            // Reads a fresh settings object, changes only the portables location, and writes the
            // whole object back so the other download settings are kept.
            DownloadSettings settings = settingsManager.GetDownloadSettings();
            settings.PortablesLocation = folder;
            settingsManager.SetDownloadSettings(settings);
            // Published only after SetDownloadSettings, so subscribers that read the settings see
            // the new location.
            eventAggregator.GetEvent<SettingsChanged>().Publish(new SettingsChanged());
            RaisePropertyChanged(nameof(PortablesFolder));
        }

        /// <summary>
        /// Same steps as the portables handler, but for CacheLocation and the CacheFolder
        /// notification.
        /// </summary>
        private void OnChangeCacheFolderCommandExecuted() {
            string folder = dialogService.ShowFolderDialog(CacheFolder);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) {
                return;
            }

            DownloadSettings settings = settingsManager.GetDownloadSettings();
            settings.CacheLocation = folder;
            settingsManager.SetDownloadSettings(settings);
            eventAggregator.GetEvent<SettingsChanged>().Publish(new SettingsChanged());
            RaisePropertyChanged(nameof(CacheFolder));
        }
    }

    /// <summary>
    /// Tracks which of bannersCount banners is visible, whether the banner area is shown, and
    /// handles banner click and close actions.
    /// </summary>
    public class BannersInfo : BindableBase {
        /// <summary>
        /// Starts at -1 so that the constructor's increment lands on the first banner.
        /// </summary>
        private int visibleBannerIndex = -1;
        private bool showBanner = true;
        private readonly int bannersCount;
        private ICommand actionBannerCommand;
        private ICommand closeBannerCommand;

        public BannersInfo(int bannersCount) {
            this.bannersCount = bannersCount;
            // Registered with the state tracker before the index is advanced.
            App.StateTracker.Track(this);
            // If the field is still -1 here, the increment moves it to 0, and with bannersCount 0
            // the wrap check in the setter also gives 0.
            VisibleBannerIndex++;
        }

        public int VisibleBannerIndex {
            get => visibleBannerIndex;
            set {
                // Wraps back to the first banner; with bannersCount 3, setting 3 stores 0.
                if (value >= bannersCount) {
                    value = 0;
                }
                SetProperty(ref visibleBannerIndex, value);
            }
        }

        public bool ShowBanner {
            get => showBanner;
            set => SetProperty(ref showBanner, value);
        }

        /// <summary>
        /// Created on first read and cached, so every binding shares one command instance.
        /// </summary>
        public ICommand ActionBannerCommand => actionBannerCommand ?? (actionBannerCommand = new DelegateCommand<Banner>(OnActionBannerCommandExecuted));

        public ICommand CloseBannerCommand => closeBannerCommand ?? (closeBannerCommand = new DelegateCommand<Banner>(OnCloseBannerCommandExecuted));

        /// <summary>
        /// A null banner is ignored; otherwise its Url is opened through the shell and the action
        /// is reported with the banner's ActionId.
        /// </summary>
        private void OnActionBannerCommandExecuted(Banner banner) {
            if (banner == null) {
                return;
            }

            try {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo {
                    FileName = banner.Url,
                    UseShellExecute = true
                });
                // Runs only if the process start did not throw, so a failed open is logged and not
                // reported.
                ReportBannerEventAsync(banner.ActionId, banner).Await();
            } catch (Exception ex) {
                // Failures from opening the url or from the report are logged together with the
                // url, and the command does not rethrow.
                this.GetDependency<ILogger>().LogError($"Failed to open url '{banner.Url}' due to an error: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Reports the close before hiding; ShowBanner is one flag for the whole banner area, not
        /// for each banner.
        /// </summary>
        private void OnCloseBannerCommandExecuted(Banner banner) {
            if (banner == null) {
                return;
            }
            ReportBannerEventAsync("Close banner", banner).Await();
            ShowBanner = false;
        }

        private Task ReportBannerEventAsync(string action, Banner banner) {
            // Null UniqueId, action or Url values are sent as empty strings, so the dictionary
            // never holds a null value.
            return this.GetDependency<ITelemetry>().SendAsync("CTA Banners", new Dictionary<string, string>
                {
                    ["Banner"] = banner.UniqueId ?? "",
                    ["UserAction"] = action ?? "",
                    ["Url"] = banner.Url ?? "",
                });
        }
    }
}
