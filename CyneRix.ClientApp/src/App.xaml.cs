/*
 * Entry point of the desktop client, allowing only one running instance through a named mutex.
 * Prism calls RegisterTypes to fill the Unity container, then CreateShell, then OnInitialized,
 * which loads settings, localization and the release channel, maintains the scheduled tasks and
 * reads a registry flag that a foreground instance sets. Launches with a task argument run the
 * matching background handler and shut down. Other launches go through UiStartupAsync, which marks
 * the app as running in the registry and shows the window. InvokeShutdown and ForceShutdownAsync
 * undo that state, save settings, flush telemetry and close the tray.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Jot;
using Microsoft.Extensions.Configuration;
using Microsoft.Toolkit.Uwp.Notifications;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Helper;
using CyneRix.ClientApp.Localization;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Implementations;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.ClientApp.ViewModels;
using CyneRix.ClientApp.Views;
using CyneRix.Core;
using CyneRix.Core.Extensions;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Implementations;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using CyneRix.Core.Settings.Models;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using Unity;

namespace CyneRix.ClientApp
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Name of the system-wide mutex, so every process of this app opens the same one.
        /// </summary>
        private const string MutexId = "95C1AB41-EF5E-431E-B706-16C29F66F15D";

        /// <summary>
        /// True only when this process created the mutex, that is, no other instance held it.
        /// </summary>
        private readonly bool isFirstInstance;

        /// <summary>
        /// Created owned in the constructor and disposed at the start of InvokeShutdown.
        /// </summary>
        private readonly Mutex mutex;

        /// <summary>
        /// Exposes the container built in RegisterTypes to code that is not resolved through
        /// dependency injection.
        /// </summary>
        public static IUnityContainer? UnityContainer { get; private set; }

        /// <summary>
        /// Jot tracker configured once in the constructor, before any window or view model is
        /// tracked.
        /// </summary>
        public static Tracker StateTracker { get; private set; } = new Tracker();

        /// <summary>
        /// TryRunUpdater does nothing while this is set.
        /// </summary>
        private static bool IsUpdating { get; set; } = false;

        /// <summary>
        /// True when the registry flag says a UI instance is running, and after UiStartupAsync;
        /// InvokeShutdown does its cleanup only when it is set.
        /// </summary>
        private bool IsRunningForeground { get; set; }

        /// <summary>
        /// Set for scheduled-task launches so that InvokeShutdown skips the UI cleanup;
        /// InvokeShutdown and UiStartupAsync clear it again.
        /// </summary>
        private bool TriggeredByTask { get; set; }
        /// <summary>
        /// Assigned only in the first instance, after initialization succeeds.
        /// </summary>
        public static App? Instance { get; set; }

        public App()
        {
            // The out value is true only when the named mutex did not exist yet, so a second
            // launch gets false.
            this.mutex = new Mutex(true, MutexId, out isFirstInstance);

            if (!isFirstInstance)
            {
                // With explicit mode, closing windows cannot end the process; only the Shutdown
                // call that follows does, with exit code 1.
                this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                this.Shutdown(1);
                return;
            }

            // Skipped for a duplicate instance, which is why OnInitialized checks isFirstInstance again
            // and returns at once.
            InitializeComponent();
            ConfigureStateTracker();
            Instance = this;
        }

        public static Version AppVersion => Assembly.GetExecutingAssembly()?.GetName()?.Version ?? new Version("1.0.0.0");

        protected override void OnStartup(StartupEventArgs e)
        {
            // Clicking a toast brings the main window forward; the event is not raised on the UI
            // thread, so the call goes through the dispatcher.
            ToastNotificationManagerCompat.OnActivated += toastArgs =>
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    MainWindow.Activate();
                });
            };

            base.OnStartup(e);
        }

        /// <summary>
        /// Prism calls this to build the main window; the tray manager singleton gets the same
        /// window before Prism assigns it to MainWindow.
        /// </summary>
        protected override Window CreateShell()
        {
            Window window = Container.Resolve<MainView>();
            Container.Resolve<ITrayManager>().Initialize(window);
            return window;
        }

        /// <summary>
        /// Cleanup runs only when the uninstaller check is false, a UI instance is running and the
        /// launch was not from a task; otherwise only the task flag is reset.
        /// </summary>
        public async void InvokeShutdown()
        {
            this.mutex.Dispose();

            if (!IsUninstallerRunning() && IsRunningForeground && !TriggeredByTask)
            {
                ILogger logger = Container.Resolve<ILogger>();
                ISettingsManager settingsManager = Container.Resolve<ISettingsManager>();
                ITelemetry telemetry = Container.Resolve<ITelemetry>();
                ITrayManager trayManager = Container.Resolve<ITrayManager>();

                // Clears the registry running flag, so later task launches no longer treat a
                // foreground instance as running.
                SetAppState(false);
                settingsManager.Save();
                ToastNotificationManagerCompat.Uninstall();
                await telemetry.SendAsync("Application", "Exit");
                telemetry.Dispose();
                trayManager.Exit();

                // Launches the background updater through TryRunUpdater, which catches and logs
                // its own errors.
                Task.Run(() => TryRunUpdater()).Await();

                logger.LogInfo("Application exit.");
            }

            TriggeredByTask = false;
        }

        /// <summary>
        /// Starts the updater unless IsUpdating is set; any failure is logged instead of breaking
        /// the exit path.
        /// </summary>
        private void TryRunUpdater()
        {
            try
            {
                if (IsUpdating)
                {
                    return;
                }

                IUpdateManager updateManager = Container.Resolve<IUpdateManager>();
                updateManager.RunBackgroundUpdater();
            }
            catch (Exception ex)
            {
                ILogger logger = Container.Resolve<ILogger>();
                logger.LogError("Failed to run the Updater app due to an error: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Builds configuration from the embedded JSON stream returned by GetConfigStream, then
        /// registers services; Register gives a new instance per resolve, while RegisterSingleton
        /// shares one.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            var configurationBuilder = new ConfigurationBuilder();
            configurationBuilder.AddJsonStream(Assembly.GetExecutingAssembly().GetConfigStream());
            var configuration = configurationBuilder.Build();

            containerRegistry.Register<INavigationService, NavigationService>();
            containerRegistry.Register<IDialogService, DialogService>();
            containerRegistry.Register<IRegistryManager, RegistryManager>();
            containerRegistry.Register<IApplicationDownloader, ApplicationDownloader>();
            containerRegistry.Register<IInstallationManager, InstallationManager>();
            containerRegistry.RegisterSingleton<ISettingsManager, SettingsManager>();
            containerRegistry.Register<ILogger, FileLogger>();
            containerRegistry.RegisterSingleton<ITrayManager, TrayManager>();
            containerRegistry.RegisterSingleton<IApplicationManager, ApplicationManager>();
            containerRegistry.Register<ISystemTaskScheduler, WindowsTaskScheduler>();
            containerRegistry.RegisterSingleton<ISchedulerTaskHandler, SchedulerTaskHandler>();
            containerRegistry.RegisterSingleton<ISchedulerUpdateTaskHandler, SchedulerUpdateTaskHandler>();
            containerRegistry.RegisterSingleton<ISchedulerCheckAppsTaskHandler, SchedulerCheckAppsTaskHandler>();
            containerRegistry.Register<IApplicationService, ApplicationService>();
            // The configuration built above is registered as a fixed instance, so every consumer
            // reads the same values.
            containerRegistry.RegisterInstance<IConfiguration>(configuration);
            containerRegistry.RegisterSingleton<ITelemetry, ApplicationInsightsTelemetry>();
            containerRegistry.RegisterSingleton<IUpdater, Updater>();
            containerRegistry.Register<IStartupManager, StartupManager>();
            containerRegistry.Register<IReleaseInfoProvider, ReleaseInfoProvider>();
            containerRegistry.RegisterSingleton<IInstallersCleaner, InstallersCleaner>();
            containerRegistry.Register<IUpdaterConfigurator, UpdaterConfigurator>();
            containerRegistry.RegisterSingleton<IThemesManager, ThemesManager>();
            containerRegistry.Register<IAppCatalogTransferService, AppCatalogTransferService>();
            containerRegistry.RegisterSingleton<IUpdateManager, UpdateManager>();
            containerRegistry.Register<IZipBuilder, ZipBuilder>();
            containerRegistry.Register<IOperationSystemService, OperationSystemService>();
            containerRegistry.RegisterSingleton<ILocalizationService, LocalizationService>();
            containerRegistry.RegisterSingleton<IAppsUnpacker, AppsUnpacker>();
            containerRegistry.Register<IColorsBinder, ColorsBinder>();
            containerRegistry.Register<IReminder, Reminder>();
            containerRegistry.RegisterSingleton<IInstallerPipeline, InstallerPipeline>();
            RegisterNavigation(containerRegistry);
            RegisterTabViewModels(containerRegistry);

            // Kept after all registrations so the static property exposes the filled container.
            UnityContainer = containerRegistry.GetContainer();
        }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            base.ConfigureModuleCatalog(moduleCatalog);
            // OnDemand means CoreModule is loaded only when it is requested, not at startup.
            moduleCatalog.AddModule<CoreModule>(InitializationMode.OnDemand);
        }

        /// <summary>
        /// Runs once the shell exists. The error handler comes first so later failures are
        /// reported, and settings are loaded before the steps that read them: release channel,
        /// scheduler migration, notification defaults and theme.
        /// </summary>
        protected override async void OnInitialized()
        {
            if (!isFirstInstance)
            {
                return;
            }

            ITelemetry telemetry = Container.Resolve<ITelemetry>();
            ConfigureErrorHandler();
            LoadSettings();
            SetupLocalization();
            Container.Resolve<ILogger>().LogInfo($"Started application v.{AppVersion}");
            ValidateAndSyncReleaseChannel();
            ActivationHelper.RegisterProtocol();
            MigrateAppsUpdatingScheduledTask();
            RegisterSelfUpdatingScheduledTask();
            RegisterNotificationScheduledTask();
            InvalidateAppsUpdateScheduledTask();
            // Reads the registry flag written by SetAppState(true) in a UI instance.
            IsRunningForeground = GetIsRunning();

            if (IsRunningForeground)
            {
                // A task launch while the UI is in the foreground does no work; TriggeredByTask
                // makes the following shutdown skip the UI cleanup.
                if (CommandArgs.IsSilent() || CommandArgs.IsUpdate() || CommandArgs.IsCheckApps())
                {
                    TriggeredByTask = true;
                    Container.Resolve<ILogger>().LogInfo("Cancel scheduled task because app is running foreground.");
                    Shutdown();
                    return;
                }
            }

            if (CommandArgs.IsSilent() && !IsRunningForeground)
            {
                TriggeredByTask = true;
                await telemetry.SendAsync("BackgroundTask Startup", "Activator=Apps Update Task".ToReportable());
                await Container.Resolve<ISchedulerTaskHandler>().HandleAsync();
                Shutdown();
            }
            else if (CommandArgs.IsUpdate() && !IsRunningForeground)
            {
                TriggeredByTask = true;
                await telemetry.SendAsync("BackgroundTask Startup", "Activator=Self Update Task".ToReportable());
                await Container.Resolve<ISchedulerUpdateTaskHandler>().UpdateAsync();
                Shutdown();
            }
            else if (CommandArgs.IsCheckApps() && !IsRunningForeground)
            {
                TriggeredByTask = true;
                await telemetry.SendAsync("BackgroundTask Startup", "Activator=Check Apps Task".ToReportable());
                // The check-apps handler decides whether to open the UI: true shows the window,
                // false or null shuts the app down. The theme is applied first, as the popup draws
                // with the theme brushes.
                SetupTheme();
                var res = await Container.Resolve<ISchedulerCheckAppsTaskHandler>().HandleAsync();
                if (res == true)
                {
                    await UiStartupAsync();
                }
                else
                {
                    Shutdown();
                }
            }
            else
            {
                // With the minimized argument the window opens minimized; otherwise the state is
                // left as it is.
                var initState = CommandArgs.IsMinimized() ? WindowState.Minimized : (WindowState?)null;
                await UiStartupAsync(initState);
            }
        }

        /// <summary>
        /// Sets up the visible UI; the task flag is cleared here, so a check-apps launch that opens
        /// the UI later gets the full exit cleanup.
        /// </summary>
        private async Task UiStartupAsync(WindowState? initState = null)
        {
            await Container.Resolve<ITelemetry>().SendAsync("Application", "Startup");
            TriggeredByTask = false;
            IsRunningForeground = true;
            Container.Resolve<IUpdateManager>().InitializeAsync().Await();
            SetAppState(true);
            SetupTheme();

            if (initState.HasValue)
            {
                // Set before base.OnInitialized, where Prism shows the main window, so the window
                // appears in this state.
                MainWindow.WindowState = initState.Value;
            }

            base.OnInitialized();
        }

        /// <summary>
        /// Localization failures are logged, not thrown, so the app still starts.
        /// </summary>
        private void SetupLocalization()
        {
            var localizationService = Container.Resolve<ILocalizationService>();
            var logger = Container.Resolve<ILogger>();

            try
            {
                localizationService.Initialize();
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        private void SetupTheme()
        {
            var settingsManager = Container.Resolve<ISettingsManager>();
            var themesManager = Container.Resolve<IThemesManager>();
            var colorsBinder = Container.Resolve<IColorsBinder>();
            var logger = Container.Resolve<ILogger>();

            try
            {
                var appearance = settingsManager.GetAppearanceSettings();
                // Falls back to the Dark theme when there are no appearance settings or no theme
                // in them.
                var theme = appearance?.Theme ?? "Dark";
                themesManager.InitializeThemes(theme);
                colorsBinder.BindColors();
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        /// <summary>
        /// Every type in this assembly whose full name ends in View is registered for navigation
        /// under its short name, e.g. MainView as MainView.
        /// </summary>
        private static void RegisterNavigation(IContainerRegistry containerRegistry)
        {
            Type[] viewTypes =
                Assembly
                .GetExecutingAssembly()
                .GetTypes().Where(t => t.FullName.EndsWith("View")).ToArray();

            if (!viewTypes.Any())
            {
                return;
            }

            Array.ForEach(viewTypes, t => containerRegistry.RegisterForNavigation(t, t.Name));
        }

        private static void RegisterTabViewModels(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<InstalledApplicationTabViewModel>();
            containerRegistry.RegisterSingleton<LibraryApplicationTabViewModel>();
        }

        /// <summary>
        /// Dispatcher exceptions are marked handled, so the UI keeps running after the alert.
        /// AppDomain exceptions pass IsTerminating, so the message notes that the app will close.
        /// </summary>
        private void ConfigureErrorHandler()
        {
            Current.DispatcherUnhandledException += (s, e) =>
            {
                e.Handled = true;
                HandleException(e.Exception);
            };

            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                if (args.ExceptionObject is DispatcherUnhandledExceptionEventArgs exception)
                {
                    exception.Handled = true;
                }

                HandleException((Exception)args.ExceptionObject, args.IsTerminating);
            };
        }

        /// <summary>
        /// Builds one localized message: a header, one formatted line per exception with its inner
        /// message, and a termination line for critical errors. The message is then logged, sent to
        /// telemetry and shown as an alert.
        /// </summary>
        private void HandleException(Exception exception, bool isCriticalException = false)
        {
            IDialogService dialogService = Container.Resolve<IDialogService>();
            ITelemetry telemetry = Container.Resolve<ITelemetry>();
            ILogger logger = Container.Resolve<ILogger>();
            StringBuilder sb = new();

            void AddExceptionInfo(Exception exc)
            {
                sb.AppendLine(string.Format(TranslationSource.Instance[".Errors_UnhandledException_MessageFormat"], exc.Message));

                if (exc.InnerException != null)
                {
                    sb.AppendLine(exc.InnerException.Message);
                }
            }

            sb.AppendLine(TranslationSource.Instance[".Errors_UnhandledException_Header"]);

            // Flatten unwraps nested AggregateExceptions, so an aggregate of two failures gives
            // two lines, not one line for the wrapper.
            if (exception is AggregateException exceptions)
            {
                foreach (Exception innerException in exceptions.Flatten().InnerExceptions)
                {
                    AddExceptionInfo(innerException);
                }
            }
            else
            {
                AddExceptionInfo(exception);
            }

            if (isCriticalException)
            {
                sb.AppendLine(TranslationSource.Instance[".Errors_UnhandledException_Terminated"]);
            }

            string msg = sb.ToString();
            // Started without awaiting, so the log entry and alert follow at once.
            telemetry.TrackExceptionAsync(exception);
            logger.LogError(msg, exception);
            dialogService.ShowAlert(msg);
        }

        /// <summary>
        /// Turns the apps-update task off and on again, one second apart; a disabled task is left
        /// alone, so a user's choice to disable it stays.
        /// </summary>
        private void InvalidateAppsUpdateScheduledTask()
        {
            ILogger logger = Container.Resolve<ILogger>();

            try
            {
                ISystemTaskScheduler taskScheduler = Container.Resolve<ISystemTaskScheduler>();
                ScheduledTaskInfo info = taskScheduler.GetScheduledTaskInfo("RallaTix Home Updater - Update Apps");

                if (info.IsEnabled is false)
                {
                    return;
                }

                taskScheduler.UpdateTaskWhenExists("RallaTix Home Updater - Update Apps", false);
                Thread.Sleep(1000);
                taskScheduler.UpdateTaskWhenExists("RallaTix Home Updater - Update Apps", true);
                logger.LogDebug($"Scheduled task has been invalidated: {info.ActionInfo}");
            }
            catch (Exception exception)
            {
                // Only a warning, because startup continues without this step.
                logger.LogWarning("Unable to invalidate scheduled task due to an error: " + exception.Message);
            }
        }

        /// <summary>
        /// First copies user settings to the system profile; failure there is only a warning. Then
        /// loads settings, falling back to the backup when loading throws.
        /// </summary>
        private void LoadSettings()
        {
            var settingsManager = Container.Resolve<ISettingsManager>();
            var logger = Container.Resolve<ILogger>();

            try
            {
                settingsManager.TryUploadSettingsToSystemProfile();
            }
            catch (Exception ex)
            {
                logger.LogWarning("Failed to sync User and System settings profiles due to an error: " + ex.Message);
            }

            try
            {
                settingsManager.LoadSettings();
            }
            catch (Exception ex)
            {
                logger.LogError($"Failed to load app settings due to an error: '{ex.Message}'", ex);
                logger.LogInfo("Try loading settings from backup");
                settingsManager.TryLoadFromBackup();
            }
        }

        /// <summary>
        /// Jot persists the main window's size, position and state keyed by its Name, on close and
        /// when it moves to the tray. It also keeps the view model's layout mode and the banner
        /// state.
        /// </summary>
        private static void ConfigureStateTracker()
        {
            StateTracker
                .Configure<MainView>().Id(w => w.Name)
                .Properties(w => new { w.Height, w.Width, w.Left, w.Top, w.WindowState })
                .PersistOn(nameof(Window.Closed), nameof(MainView.OnMovingToTray));

            StateTracker
                .Configure<ApplicationViewModel>().Id(w => w.Name)
                .Properties(w => new { w.LayoutMode })
                .PersistOn(nameof(ApplicationViewModel.OnLayoutChanged));

            // The constant id means every BannersInfo instance reads and writes the same stored
            // record.
            StateTracker
                .Configure<BannersInfo>().Id(w => "w")
                .Properties(w => new { w.VisibleBannerIndex, w.ShowBanner })
                .PersistOn(nameof(BannersInfo.PropertyChanged));
        }

        /// <summary>
        /// Exit path that does not check for the uninstaller or the task flag: it hides the window,
        /// clears the running flag, saves and flushes telemetry, waits, then ends the process with
        /// the given code. For example, a two-second wait with code 0 exits two seconds after
        /// cleanup.
        /// </summary>
        public async Task ForceShutdownAsync(TimeSpan wait, int exitCode)
        {
            if (Current.MainWindow is { } window)
            {
                window.ShowInTaskbar = false;
                window.Visibility = Visibility.Collapsed;
            }

            ILogger logger = Container.Resolve<ILogger>();
            ISettingsManager settingsManager = Container.Resolve<ISettingsManager>();
            ITelemetry telemetry = Container.Resolve<ITelemetry>();
            ITrayManager trayManager = Container.Resolve<ITrayManager>();

            SetAppState(false);
            settingsManager.Save();
            await telemetry.SendAsync("Application", "Exit");
            telemetry.Dispose();
            trayManager.Exit();

            logger.LogInfo($"Application exit.");

            await Task.Delay(wait);
            Environment.Exit(exitCode);
        }

        /// <summary>
        /// Creates the self-update task when missing and enables it when disabled. Errors are only
        /// logged, so startup goes on.
        /// </summary>
        public void RegisterSelfUpdatingScheduledTask()
        {
            ISystemTaskScheduler taskScheduler = Container.Resolve<ISystemTaskScheduler>();
            ILogger logger = Container.Resolve<ILogger>();

            try
            {
                ScheduledTaskInfo info = taskScheduler.GetScheduledTaskInfo("RallaTix Home Updater - Self Updater");

                if (info.IsEmpty)
                {
                    taskScheduler.CreateScheduledTask(TaskCreationOption.GetDefaultOptionForSelfUpdateScheduler());
                    logger.LogDebug($"Scheduled Task 'RallaTix Home Updater - Self Updater' has been created.");
                }
                else
                {
                    if (info.IsEnabled is false)
                    {
                        taskScheduler.UpdateTaskWhenExists("RallaTix Home Updater - Self Updater", true);
                        logger.LogDebug($"Enable 'RallaTix Home Updater - Self Updater' scheduled task.");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to register task RallaTix Home Updater - Self Updater due to an error: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// The task is created only when missing, so the recommended notification schedule is
        /// written to settings only once and a user's later choice is kept on next start. Errors are
        /// only logged, so startup goes on.
        /// </summary>
        public void RegisterNotificationScheduledTask()
        {
            ISystemTaskScheduler taskScheduler = Container.Resolve<ISystemTaskScheduler>();
            ILogger logger = Container.Resolve<ILogger>();
            ISettingsManager settingsManager = Container.Resolve<ISettingsManager>();

            try
            {
                ScheduledTaskInfo info = taskScheduler.GetScheduledTaskInfo("RallaTix Home Updater - Check Apps");

                if (info.IsEmpty is false)
                {
                    return;
                }

                HourlyTaskCreationOption creationOption = HourlyTaskCreationOption.GetDefaultOptionForNotificationScheduler();
                taskScheduler.CreateHourlyScheduledTask(creationOption);
                settingsManager.SetNotificationScheduler(NotificationScheduler.GetRecommended());
                logger.LogDebug($"Scheduled Task 'RallaTix Home Updater - Check Apps' has been created.");
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to register task RallaTix Home Updater - Check Apps due to an error: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// When the old apps-update task is migrated, the returned schedule is stored and saved at
        /// once; no result means nothing was migrated, and errors are only logged.
        /// </summary>
        private void MigrateAppsUpdatingScheduledTask()
        {
            ILogger logger = Container.Resolve<ILogger>();
            var taskScheduler = Container.Resolve<ISystemTaskScheduler>();
            var settingsManager = Container.Resolve<ISettingsManager>();

            try
            {
                var scheduler = taskScheduler.MigrateTaskWhenExists("RallaTix", "RallaTix Home Updater - Update Apps", null);

                if (scheduler is not null)
                {
                    settingsManager.SetScheduler(scheduler);
                    settingsManager.Save();
                }
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        /// <summary>
        /// Writes the IsAppRunning value that GetIsRunning reads in other launches of the app.
        /// </summary>
        private void SetAppState(bool isRunningForeground)
        {
            IRegistryManager registryManager = Container.Resolve<IRegistryManager>();
            registryManager.UpdateRegistry(new RegistryUpdateCommand(@"SOFTWARE\Wow6432Node\RallaTix\Options\AppCatalogStatus\",
                new KeyValuePair<string, object>("IsAppRunning", isRunningForeground)));
        }

        private bool GetIsRunning()
        {
            IRegistryManager registryManager = Container.Resolve<IRegistryManager>();
            RegistryObject main = registryManager.GetRegistryObject(RegistryQuery.AppStateQuery, r => r is not null);
            // A missing key or value counts as not running.
            return main?.Get("IsAppRunning", false) ?? false;
        }

        /// <summary>
        /// True when any process has a main window with the product's title. Failures also return
        /// true, which makes InvokeShutdown skip its cleanup.
        /// </summary>
        private bool IsUninstallerRunning()
        {
            try
            {
                return System.Diagnostics.Process.GetProcesses().Any(p => string.Equals(p.MainWindowTitle, "RallaTix Home Updater", StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception ex)
            {
                var logger = Container.Resolve<ILogger>();
                logger.LogError("Failed to check if uninstaller is running");
                logger.LogException(ex);
                return true;
            }
        }

        /// <summary>
        /// Keeps the updater.ini next to the executable in line with the release channel. The beta
        /// flag in technical settings selects the Preview or Production update list. For example,
        /// with the flag on and the file pointing to the production list, the URL is rewritten and
        /// Channel is set to Preview.
        /// </summary>
        private void ValidateAndSyncReleaseChannel()
        {
            ILogger logger = Container.Resolve<ILogger>();
            ISettingsManager settingsManager = Container.Resolve<ISettingsManager>();
            IUpdaterConfigurator configurator = Container.Resolve<IUpdaterConfigurator>();
            IRegistryManager registry = Container.Resolve<IRegistryManager>();

            try
            {
                var updaterPath = Path.Combine(Path.GetDirectoryName(Environment.ProcessPath)!, "updater.ini");

                // Without the file there is nothing to sync, so the step is skipped with a
                // warning.
                if (!File.Exists(updaterPath))
                {
                    logger.LogWarning("Updater configuration 'updater.ini' was not found.");
                    return;
                }

                TechnicalSettings settings = settingsManager.GetTechnicalSettings();
                var isBeta = settings?.IsVelverenBeta ?? false;
                var channelName = isBeta ? "Preview" : "Production";
                var updatesUrl = isBeta ?
                    "https://updates.example/public/RallaTix_HomeUpdater_Preview_Updates.txt" :
                    "https://updates.example/public/RallaTix_HomeUpdater_Production_Updates.txt";

                IniFile updaterConfig = configurator.ReadUpdaterConfiguration(updaterPath);
                var url = updaterConfig.GetValue("URL");

                // A case-insensitive match means the file is already on the right channel, so
                // neither the file nor the registry is touched.
                if (string.Equals(url.ToString(), updatesUrl, StringComparison.OrdinalIgnoreCase))
                {
                    logger.LogInfo("Updater.ini is valid and up to date.");
                    return;
                }

                updaterConfig.ReplaceValue("URL", updatesUrl);
                configurator.SetUpdaterConfiguration(updaterPath, updaterConfig);
                registry.UpdateRegistry(new RegistryUpdateCommand(@"SOFTWARE\RallaTix\RallaTix Home Updater\",
                    new KeyValuePair<string, object>("Channel", channelName)));
                logger.LogInfo("Updater.ini has been updated.");
            }
            catch (Exception ex)
            {
                // Logged only, so a channel sync failure never blocks startup.
                logger.LogError("Failed to sync release channel due to an error " + ex.Message);
            }
        }
    }
}
