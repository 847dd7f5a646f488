using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Extensions;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CyneRix.ClientApp.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        private readonly IUpdateManager updateManager;
        private readonly IDialogService dialogService;
        private readonly IZipBuilder zipBuilder;
        private readonly ILogger logger;
        /// <summary>
        /// Kept in a field so OnLoad's RaiseCanExecuteChanged reaches the same command instance the
        /// view is bound to.
        /// </summary>
        private ICommand updateCommand;
        private ICommand viewLogsFolderCommand;

        public string Version => App.AppVersion.ToString();

        public bool? IsUpdateAvailable { get; private set; }

        public string Founder => "Jane Doe";
        /// <summary>
        /// A new list is built on every read. ContributorsInfo joins it with ", ", so three names
        /// A, B and C become "A, B, C".
        /// </summary>
        public IReadOnlyCollection<string> Contributors
            => new List<string>()
            {
                "Alex Sample",
                "Chris Example",
                "Dana Placeholder",
                "Jordan Tester",
                "Morgan Demo"
            };

        public string ContributorsInfo => string.Join(", ", Contributors);

        /// <summary>
        /// The localized format is looked up at read time, so raising this property in OnLoad
        /// rebuilds the text in the current language, with Version filling {0}.
        /// </summary>
        public string VersionDescription => string.Format(GetLocalized(nameof(Resources.AboutView.About.AboutView_Version_LabelFormat)), Version);

        /// <summary>
        /// The year is taken from the local clock on each read.
        /// </summary>
        public string Copyrights => $"© {DateTime.Now.Year}, Northwind Labs, LLC. All Rights Reserved";

        public AboutViewModel(IUpdateManager updateManager, IZipBuilder zipBuilder, IDialogService dialogService, ILogger logger)
        {
            this.updateManager = updateManager;
            this.zipBuilder = zipBuilder;
            this.dialogService = dialogService;
            this.logger = logger;
        }

        /// <summary>
        /// This and the other link commands below are created anew on every read and have no
        /// can-execute check, so Prism's DelegateCommand always reports them as enabled.
        /// </summary>
        public ICommand OpenReleaseNotesCommand
        {
            get => new DelegateCommand(OnOpenReleaseNotesCommandExecuted);
        }

        public ICommand OpenSupportForumCommand
        {
            get => new DelegateCommand(OnOpenSupportForumCommandExecuted);
        }

        /// <summary>
        /// The address comes from the command parameter supplied by the binding, not from a fixed
        /// string.
        /// </summary>
        public ICommand OpenVideoGuideCommand
        {
            get => new DelegateCommand<string>(OnOpenVideoGuideCommandExecuted);
        }

        public ICommand RequestFeatureCommand
        {
            get => new DelegateCommand(OnRequestFeatureCommandExecuted);
        }

        public ICommand RequestAppVoteCommand
        {
            get => new DelegateCommand(OnRequestAppVoteCommandExecuted);
        }

        public ICommand ExportDiagnosticZipCommand
        {
            get => new DelegateCommand(OnExportDiagnosticZipCommandExecuted);
        }

        public ICommand UpdateCommand => updateCommand ??= new DelegateCommand(OnUpdateCommandExecuted, OnUpdateCommandCanExecute);

        public ICommand ViewLogsFolderCommand => viewLogsFolderCommand ??= new DelegateCommand(OnViewLogsFolderCommandExecuted);

        private void OnOpenReleaseNotesCommandExecuted()
        {
            InternalExecuteAsCommand("https://links.example/home-updater-release-notes");
        }

        private void OnOpenSupportForumCommandExecuted()
        {
            InternalExecuteAsCommand("https://links.example/home-updater-suppot-forum");
        }

        private void OnRequestFeatureCommandExecuted()
        {
            InternalExecuteAsCommand("https://links.example/home-updater-request-feature");
        }

        private void OnRequestAppVoteCommandExecuted()
        {
            InternalExecuteAsCommand("https://links.example/home-updater-request-app");
        }

        private void OnOpenVideoGuideCommandExecuted(string url)
        {
            InternalExecuteAsCommand(url);
        }

        /// <summary>
        /// IsBusy is true for the whole awaited updater run and is reset in finally on both success
        /// and failure. Exceptions are logged and shown as an alert, not rethrown.
        /// </summary>
        private async void OnUpdateCommandExecuted()
        {
            IsBusy = true;
            try
            {
                // Runs on the thread pool so the UI thread is not blocked while the updater works.
                await Task.Run(() => updateManager.RunUpdater());
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
                dialogService.ShowAlert(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool OnUpdateCommandCanExecute()
        {
            // The command is enabled only when an "updater.exe" file sits in the same folder as
            // the running process executable. The check runs whenever CanExecute is queried, for
            // example after OnLoad raises the change.
            return File.Exists(Path.Combine(Path.GetDirectoryName(Environment.ProcessPath), "updater.exe"));
        }

        private void OnViewLogsFolderCommandExecuted()
        {
            // The settings are fetched on each click rather than held in a field.
            var technicalSettings = SettingsManager.GetTechnicalSettings();
            var logFilesLocation = technicalSettings.LogFilesLocation;
            // Quoting keeps a path that contains spaces as a single Explorer argument.
            InternalExecuteAsCommand("explorer.exe", $"\"{logFilesLocation}\"");
        }

        /// <summary>
        /// UseShellExecute lets a web address open through the shell and lets an executable name
        /// such as explorer.exe resolve. A null args becomes an empty string. Failures are logged
        /// and rethrown to the caller.
        /// </summary>
        private void InternalExecuteAsCommand(string command, string args = null)
        {
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = command,
                    Arguments = args ?? string.Empty,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                throw;
            }
        }

        private void OnExportDiagnosticZipCommandExecuted()
        {
            string result = null;
            try
            {
                // The suggested file name embeds the local time as yyyyMMdd_HHmmss, so exports
                // made at different seconds get distinct names. A null or empty path ends the
                // method without building anything.
                result = dialogService.ShowSaveDialog($"HomeUpdater-{DateTime.Now:yyyyMMdd_HHmmss}.zip", "ZIP file (*.zip)|*.zip");

                if (string.IsNullOrEmpty(result))
                {
                    return;
                }

                // Each With call is chained on the builder returned by Create. Build returns the
                // archive path that is checked next.
                var zipPath = zipBuilder
                    .Create(result)
                    .WithSystemInfo()
                    .WithSettings()
                    .WithAppCatalogInfo()
                    .WithUpdaterConfigs()
                    .WithRegistryKeys()
                    .WithScheduledTasksInfo()
                    .WithLogs()
                    .Build();

                // A missing file is turned into an exception so it takes the same log-and-alert
                // path as any other failure.
                if (!File.Exists(zipPath))
                {
                    throw new Exception("Unexpected error during exporting.");
                }

                dialogService.ShowInfo(GetLocalized(nameof(Resources.AboutView.About.AboutView_ExportCompleted_Dialog_Title)), GetLocalized(nameof(Resources.AboutView.About.AboutView_ExportCompleted_Dialog_Message)));
            }
            catch (Exception ex)
            {
                logger.LogError("Unable to export diagnostic ZIP", ex);
                // If the save dialog itself threw, result is still null here, so the message
                // format receives a null path.
                dialogService.ShowAlert(string.Format(GetLocalized(nameof(Resources.ErrorViews.Errors.Errors_UnableToExportZipFile_MessageFormat)), result, ex.Message));
            }
        }

        protected override void OnLoad()
        {
            // The refresh is wrapped so that a failure is logged and shown without skipping
            // base.OnLoad.
            try
            {
                RaisePropertyChanged(nameof(IsUpdateAvailable));
                RaisePropertyChanged(nameof(VersionDescription));
                UpdateCommand.RaiseCanExecuteChanged();
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
                dialogService.ShowAlert(ex.Message);
            }

            base.OnLoad();
        }
    }
}
