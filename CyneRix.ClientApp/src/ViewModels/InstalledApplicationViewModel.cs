/*
 * Represents one installed application in the list. It derives a grouping key and a three-state
 * outdated flag from its scan Status, the auto-scan toggle and its current OperationStatus. The
 * Status and OperationStatus setters re-raise the properties derived from them so bindings stay in
 * step. Progress arrives through the ProgressChanged event once SubscribeToEvents is called; each
 * instance keeps only events carrying its own Name and formats the display text either as a
 * percentage or as downloaded size. Turning auto-scan off blanks the status and latest version,
 * and turning it back on restores them from InitStatus and InitLatestVersion, so those two values
 * must be set beforehand.
 */
using CyneRix.ClientApp.Events;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Models;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;

namespace CyneRix.ClientApp.ViewModels
{
    public class InstalledApplicationViewModel : ApplicationViewModelBase
    {
        #region Constants

        /// <summary>
        /// These are the three strings Group returns.
        /// </summary>
        public const string UpToDate = "UP_TO_DATE";
        public const string OutDated = "OUT_DATED";
        public const string Ignored = "IGNORED";

        #endregion Constants

        #region Fields

        private bool isAutoScanEnabled = true;
        private bool isAutoUpdateEnabled = true;
        private Status status;
        private OperationStatus operationStatus;
        private ICommand openInstallLocationCommand;

        #endregion Fields

        #region Properties

        public string UninstallArgs { get; set; }
        public string UninstallPath { get; set; }
        public string InstallLocation { get; set; }
        public string AssociatedRegistryKey { get; set; }
        public string AboutUrl { get; set; }

        public Status Status
        {
            get => status;
            set
            {
                SetProperty(ref status, value, () =>
                {
                    RaisePropertyChanged(nameof(Group));
                    RaisePropertyChanged(nameof(IsOutdated));
                    RaisePropertyChanged(nameof(IsScanDisabled));
                });
            }
        }

        /// <summary>
        /// When auto-scan is off the result is always Ignored, whatever the status. Otherwise any
        /// status other than UpToDate, including Unknown, gives OutDated.
        /// </summary>
        public string Group
        {
            get
            {
                if (!IsAutoScanEnabled)
                {
                    return Ignored;
                }

                if (Status != Status.UpToDate)
                {
                    return OutDated;
                }

                return UpToDate;
            }
        }

        /// <summary>
        /// Returns null while auto-scan is off or any operation other than Idle is running. Only an
        /// idle, scanned app yields a value: true for OutDated and false for any other Status.
        /// </summary>
        public bool? IsOutdated
        {
            get
            {
                if (!IsAutoScanEnabled || OperationStatus != OperationStatus.Idle)
                {
                    return null;
                }

                return Status == Status.OutDated;
            }
        }

        /// <summary>
        /// Each of the two flags costs one text line. Neither flag gives 4, one of them gives 3,
        /// and both give 2.
        /// </summary>
        public override int MaxTextLines
        {
            get
            {
                if (IsPortable && IsArmApp)
                {
                    return 2;
                }

                if (IsArmApp || IsPortable)
                {
                    return 3;
                }

                return 4;
            }
        }

        /// <summary>
        /// Typed as a nullable bool but always holds true or false.
        /// </summary>
        public bool? IsProcessing => OperationStatus != OperationStatus.Idle;

        /// <summary>
        /// Unknown is also the status ToggleAutoScanHandler assigns when auto-scan is switched off.
        /// </summary>
        public bool IsScanDisabled => Status == Status.Unknown;

        public bool IsAutoScanEnabled
        {
            get => isAutoScanEnabled;
            // Prism's SetProperty runs the callback only when the value actually changes, so
            // assigning the same value does not reset the status.
            set => SetProperty(ref isAutoScanEnabled, value, () =>
            {
                ToggleAutoScanHandler(value);
            });
        }

        public bool IsAutoUpdateEnabled
        {
            get => isAutoUpdateEnabled;
            set => SetProperty(ref isAutoUpdateEnabled, value);
        }
        
        public OperationStatus OperationStatus
        {
            get => operationStatus;
            set
            {
                SetProperty(ref operationStatus, value, () =>
                {
                    RaisePropertyChanged(nameof(IsOutdated));
                    RaisePropertyChanged(nameof(IsProcessing));
                });
            }
        }

        public ICommand OpenInstallLocationCommand => openInstallLocationCommand ??= new DelegateCommand(OnOpenInstallLocationCommand, OnOpenInstallLocationCommandCanExecute);

        #endregion Properties

        #region Command handlers

        private void OnOpenInstallLocationCommand()
        {
            try
            {
                // Quoting keeps a path with spaces as one Explorer argument. Failures are logged
                // and rethrown.
                Process.Start("explorer.exe", $"\"{InstallLocation}\"");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// A blank path is rejected before touching the disk; otherwise the folder must exist at
        /// the moment of the check.
        /// </summary>
        private bool OnOpenInstallLocationCommandCanExecute()
        {
            if (string.IsNullOrWhiteSpace(InstallLocation))
            {
                return false;
            }

            return Directory.Exists(InstallLocation);
        }

        #endregion Command handlers

        #region Public methods

        /// <summary>
        /// OperationStatus is set first so IsOutdated and IsProcessing reflect the new state, then
        /// the raw progress is stored and the display text is built. Percentage style formats
        /// progress to one decimal place out of a fixed 100, so 42.35 shows as "42.4" (or "42.3",
        /// depending on rounding), and a null Progress leaves that slot empty. The other style
        /// shows only the downloaded size.
        /// </summary>
        public void SetProgress(OperationStatus status, LayoutMode mode, ProgressArgs args)
        {
            OperationStatus = status;
            Progress = args.Progress;
            if (GetDownloadProgressStyle() == DownloadProgressStyle.Percentage)
            {
                var format = mode == LayoutMode.Compact
                    ? GetLocalized(nameof(Resources.ApplicationsView.ApplicationsView.AppsView_Progress_CompactDownloadingFormat))
                    : GetLocalized(nameof(Resources.ApplicationsView.ApplicationsView.AppsView_Progress_DownloadingFormat));

                // "{0}/{1}" in the compact layout, "[{0}] ... {1}/{2} at {3}" otherwise.
                SetDisplayProgress(mode == LayoutMode.Compact
                    ? string.Format(format, args.Progress?.ToString("F1"), 100)
                    : string.Format(format, Name, args.Progress?.ToString("F1"), 100, args.FormattedDownloadedMb));
            }
            else
            {
                SetDisplayProgress(args.FormattedDownloadedMb);
            }

            // Raised again here because the OperationStatus setter notifies only when the status
            // value actually changed.
            RaisePropertyChanged(nameof(IsOutdated));
        }

        public void SubscribeToEvents()
        {
            // Every subscribed instance receives every application's progress events;
            // OnProgressChanged discards the ones for other names.
            EventAggregator.GetEvent<ProgressChanged>().Subscribe(OnProgressChanged);
        }

        public void UnsubscribeEvents()
        {
            EventAggregator.GetEvent<ProgressChanged>().Unsubscribe(OnProgressChanged);
        }

        #endregion Public methods

        #region Private methods

        private void OnProgressChanged(ProgressChanged @event)
        {
            // Names are compared ignoring case, so "App" and "app" match the same events.
            if (!string.Equals(@event.AppName, Name, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            SetProgress(@event.Status.ToOperationStatus(), @event.LayoutMode, @event.ProgressArgs);
        }

        public override string ToString() => Name;

        private void RaisePropsChanged(params string[] props)
        {
            foreach (var prop in props)
            {
                RaisePropertyChanged(prop);
            }
        }

        public void MarkAsUninstalled()
        {
            // The row is hidden rather than removed, and the change is raised explicitly here.
            IsHidden = true;
            RaisePropertyChanged(nameof(IsHidden));
        }

        /// <summary>
        /// Promotes the known latest version to the current one. For example, Version 1.0 with
        /// LatestVersion 1.2 becomes Version 1.2 with no pending version.
        /// </summary>
        public void SetAppUpToDate()
        {
            Status = Status.UpToDate;
            Version = LatestVersion;
            LatestVersion = null;
        }

        public Status InitStatus { get; set; }

        public string InitLatestVersion { get; set; }

        /// <summary>
        /// On re-enable, LatestVersion is restored only if the initial status was OutDated and
        /// otherwise stays null. Group and Status are raised explicitly because Group also depends
        /// on IsAutoScanEnabled and must refresh even when Status ends up unchanged.
        /// </summary>
        private void ToggleAutoScanHandler(bool value)
        {
            if (value)
            {
                Status = InitStatus;
                LatestVersion = InitStatus == Status.OutDated ? InitLatestVersion : null;
            }
            else
            {
                Status = Status.Unknown;
                LatestVersion = null;
            }

            RaisePropsChanged(nameof(Group), nameof(Status));
        }

        public override void OnCancelOperation()
        {
            // Going through the setter makes IsOutdated and IsProcessing recompute for the idle
            // state.
            OperationStatus = OperationStatus.Idle;
        }

        #endregion Private methods
    }
}
