/*
 * Drives the whole update run for the main window. The load command stops the running target,
 * downloads the new build into the temp folder with progress reporting, copies it over the target
 * executable, optionally starts it, and shuts the app down. Status moves through Initialize,
 * Downloading and Updating, and the view picks panels from it. Any failure is logged and handed to
 * Error. Retry clears that state and runs the same sequence again.
 */
using CyneRix.Core.Services.Interfaces;
using CyneRix.UpdaterApp.Services;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Application = System.Windows.Application;

namespace CyneRix.UpdaterApp.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        private readonly IDownloadService downloadService;
        private readonly ILogger logger;
        /// <summary>
        /// The value is nullable so the download service can report progress with no known
        /// percentage.
        /// </summary>
        private double? downloadProgress;
        private OperationStatus status;

        public double? DownloadProgress
        {
            get => downloadProgress;
            private set => SetProperty(ref downloadProgress, value);
        }

        public string Description { get; set; }

        public OperationStatus Status
        {
            get => status;
            private set => SetProperty(ref status, value);
        }

        public Error Error { get; } = new Error();

        public MainWindowViewModel(IDownloadService downloadService, ILogger logger)
        {
            this.downloadService = downloadService;
            this.logger = logger;
        }

        /// <summary>
        /// Each read of these properties builds a new DelegateCommand.
        /// </summary>
        public ICommand LoadCommand => new DelegateCommand(OnLoadCommandExecuted);

        public ICommand RetryCommand => new DelegateCommand(OnRetryCommandExecuted);

        public ICommand QuitCommand => new DelegateCommand(OnQuitCommandExecuted);

        /// <summary>
        /// The method is async void, so the outer catch is the only place its exceptions are
        /// handled.
        /// </summary>
        async void OnLoadCommandExecuted()
        {
            try
            {
                Error.ClearError();
                Status = OperationStatus.Initialize;
                DownloadProgress = 0;
                SetDescription();

                // Progress<T> captures the context it is created on, so reports from the download
                // are raised on the UI thread.
                var progress = new Progress<double?>(p => { DownloadProgress = p; });

                // The target is matched by its file name without extension; for example
                // "C:\Apps\Home.exe" kills every process named "Home" so the file can be
                // overwritten.
                TryKillProcess(Path.GetFileNameWithoutExtension(CommandArgs.Exe));

                var tempDirPath = Path.GetTempPath();
                // For example, Exe "C:\Apps\Home.exe" with Version "2.1" downloads to
                // "<temp>\Home-2.1.exe".
                var portable = Path.Combine(tempDirPath, Path.GetFileNameWithoutExtension(CommandArgs.Exe) + "-" +
                    CommandArgs.Version + ".exe");

                Status = OperationStatus.Downloading;
                await Task.Delay(TimeSpan.FromSeconds(2));

                logger.LogInfo("Started downloading Home Updater v." +
                    CommandArgs.Version + "...");

                var path = await downloadService.DownloadLatestVersionAsync(portable,
                    CommandArgs.DownloadUrl, progress, CancellationToken.None);

                logger.LogInfo("Home Updater v." + CommandArgs.Version + 
                    " has been successfully downloaded. Starting update...");

                Status = OperationStatus.Updating;
                await Task.Delay(TimeSpan.FromSeconds(3));

                // Both inner catches rethrow with a message naming the failed step, and that
                // message is what Error shows.
                try
                {
                    logger.LogInfo($"Replacing '{CommandArgs.Exe}' file with '{path}' file.");
                    File.Copy(path, CommandArgs.Exe, overwrite: true);
                }
                catch (Exception exception)
                {
                    throw new Exception($"Failed to replace old version '{CommandArgs.Exe}' " +
                        $"with new version '{path}' due to an error: {exception.Message}");
                }

                try
                {
                    if (CommandArgs.Start)
                    {
                        Process.Start(CommandArgs.Exe);
                    }
                }
                catch (Exception exception)
                {
                    throw new Exception($"Failed to start new version due to an error: {exception.Message}");
                }

                logger.LogInfo("Completed Updater tasks");

                // The app exits with code 1 after a successful run as well.
                Application.Current.Shutdown(1);
            }
            catch (Exception exception)
            {
                logger.LogError("Failed to update Home Updater App.");
                logger.LogException(exception);

                Error.UpdateError(exception.Message);
            }
        }

        /// <summary>
        /// Quitting always restarts the existing executable, whatever the start option says.
        /// </summary>
        void OnQuitCommandExecuted()
        {
            Process.Start(CommandArgs.Exe);

            logger.LogInfo("App update has been cancelled by the user");
            Application.Current.Shutdown(1);
        }

        void OnRetryCommandExecuted()
        {
            Error.ClearError();
            DownloadProgress = 0;
            // The call is not awaited, and the run repeats from its first step, killing the target
            // process again.
            OnLoadCommandExecuted();
        }

        static void TryKillProcess(string processName)
        {
            try
            {
                // Kill(true) ends the whole process tree. Any exception is swallowed, so a process
                // that cannot be killed surfaces later as a copy failure.
                Process.GetProcessesByName(processName)?.ToList()?.ForEach(process => process.Kill(true));
            }
            catch { }
        }

        void SetDescription()
        {
            var builder = new StringBuilder();
            builder.Append($"Updating to version {CommandArgs.Version}. This may take a while.");

            if (CommandArgs.Start)
            {
                builder.Append("\nYour app will restart automatically when the update is complete.");
            }

            Description = builder.ToString();
            // Description has a plain setter, so the change is raised by hand.
            RaisePropertyChanged(nameof(Description));
        }
    }
}
