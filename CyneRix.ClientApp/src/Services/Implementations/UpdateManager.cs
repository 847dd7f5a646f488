/*
 * Fetches release metadata once from the configured URL and uses it to decide whether a newer
 * portable build exists, then hands control to a separate updater process. InitializeAsync has to
 * run first: it fills releaseInfo and sets IsInitialized. A failure there is only logged, which
 * leaves releaseInfo null. RunUpdater and RunBackgroundUpdater pass a fixed argument string
 * straight to the updater. InternalRunUpdater instead picks preview or production metadata from
 * the technical settings, compares versions, shuts the app down and starts the portable updater
 * with named arguments.
 */
using Microsoft.Extensions.Configuration;
using CyneRix.ClientApp.Helper;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Extensions;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyneRix.ClientApp.Services.Implementations;
public class UpdateManager : IUpdateManager
{
    /// <summary>
    /// Time limit handed to ForceShutdownAsync at each shutdown point in InternalRunUpdater.
    /// </summary>
    private static readonly TimeSpan ShutdownTaskTimeout = TimeSpan.FromSeconds(1.5);
    private static readonly int DefaultExitCode = 0;

    private readonly IReleaseInfoProvider releaseInfoProvider;
    private readonly IUpdater updater;
    private readonly ISettingsManager settingsManager;
    private readonly IConfiguration configuration;
    private readonly ILogger logger;
    /// <summary>
    /// Stays null until InitializeAsync succeeds. InternalRunUpdater reads it with null-conditional
    /// access, so a missing value turns into an empty version and URL and then the metadata
    /// exception.
    /// </summary>
    private ReleaseInfo releaseInfo;

    public ReleaseInfo ReleaseInfo => releaseInfo;
    public bool IsInitialized { get; private set; }

    public UpdateManager(IReleaseInfoProvider releaseInfoProvider,
                        IUpdater updater,
                        ISettingsManager settingsManager,
                        IConfiguration configuration,
                        ILogger logger)
    {
        this.releaseInfoProvider = releaseInfoProvider;
        this.updater = updater;
        this.settingsManager = settingsManager;
        this.configuration = configuration;
        this.logger = logger;
    }
    public async Task InitializeAsync()
    {
        try
        {
            var updaterConfig = configuration.GetUpdaterConfig();
            // IsInitialized is set only after this await returns, so a failed fetch leaves the
            // flag false.
            releaseInfo = await releaseInfoProvider.GetReleaseInfoAsync(updaterConfig.ConfigurationUrl);
            IsInitialized = true;
        }
        catch (Exception ex)
        {
            // The exception is swallowed, so startup continues without update data; callers can
            // check IsInitialized to tell the difference.
            logger.LogError("Failed to initialize update manager.", ex);
        }
    }
    public void RunUpdater()
    {
        updater.RunUpdaterApp(string.Empty);
    }
    public void RunBackgroundUpdater()
    {
        // The background variant differs from RunUpdater only in this fixed argument string passed
        // to the updater app.
        updater.RunUpdaterApp("/silentall -nofreqcheck");
    }
    private void InternalRunUpdater(bool isBackground)
    {
        bool switchToUpdaterApp = false;
        try
        {
            // Foreground runs ask the updater to start and show its UI; background runs pass False
            // for both flags.
            bool startUpdater = !isBackground;

            var appearanceSettings = settingsManager.GetAppearanceSettings();
            string theme = appearanceSettings?.Theme ?? "Dark";

            var techSettings = settingsManager.GetTechnicalSettings();
            // Null technical settings fall back to the production channel's version and URL.
            bool useVelverenBetaSettings = techSettings is not null && techSettings.IsVelverenBeta;
            string remoteVersion = useVelverenBetaSettings ? releaseInfo?.PortablePreviewVersion : releaseInfo?.PortableProductionVersion;
            string updaterPath = useVelverenBetaSettings ? releaseInfo?.PortablePreviewUrl : releaseInfo?.PortableProductionUrl;

            // Example: if InitializeAsync failed, releaseInfo is null and both values are null, so
            // this throws. In background mode the catch logs it and the finally block shuts the
            // app down; in foreground mode it reaches the caller.
            if (string.IsNullOrEmpty(remoteVersion) || string.IsNullOrEmpty(updaterPath))
            {
                switchToUpdaterApp = false;
                throw new Exception("Unable to read updater metadata from updater.json file.");
            }

            var versionStatus = VersionHelper.GetAppVersionStatus($"{App.AppVersion}", remoteVersion);
            // Only UpToDate stops here; any other status goes on to the hand-off. On this early
            // return a background run is still shut down by the finally block, because
            // switchToUpdaterApp stays false.
            if (versionStatus is Models.Status.UpToDate)
            {
                logger.LogInfo($"App is up to date. Installed: {App.AppVersion}, Remote: {remoteVersion}");
                switchToUpdaterApp = false;
                return;
            }

            if (isBackground)
            {
                // Tells the finally block not to shut down again, since the shutdown below already
                // does it.
                switchToUpdaterApp = true;
                logger.LogInfo($"A new version is available. Installed: {App.AppVersion}, Remote: {remoteVersion}");
            }

            logger.LogInfo("Switching to Updater app...");

            // Each value is wrapped in quotes so that paths or names with spaces stay single
            // arguments; startUpdater is formatted as True or False.
            Dictionary<string, string> args = new()
            {
                { "--exe", $"\"{Environment.ProcessPath}\"" },
                { "--url", $"\"{updaterPath}\"" },
                { "--version", $"\"{remoteVersion}\"" },
                { "--theme", $"\"{theme}\"" },
                { "--start", $"\"{startUpdater}\"" },
                { "--ui", $"\"{startUpdater}\"" }
            };

            // The app is shut down, blocking synchronously up to the timeout, before the updater
            // process is launched.
            App.Instance.ForceShutdownAsync(ShutdownTaskTimeout, DefaultExitCode).Await();

            // Started on a thread-pool task that is not awaited, so an exception from the launch
            // itself does not reach the catch below.
            Task.Run(() => updater.RunUpdaterPortableApp(args));
        }
        catch (Exception ex)
        {
            // Background failures are logged and end in a shutdown through finally; foreground
            // failures are rethrown unchanged.
            if (isBackground)
            {
                switchToUpdaterApp = false;
                logger.LogError("Failed to run Updater app.", ex);
            }
            else
            {
                throw;
            }
        }
        finally
        {
            // A background run ends the app on every path: here when no switch happened, or at the
            // earlier shutdown before the updater launch.
            if (isBackground && switchToUpdaterApp is false)
            {
                App.Instance.ForceShutdownAsync(ShutdownTaskTimeout, DefaultExitCode).Await();
            }
        }
    }
    public bool IsUpToDate() => false;
}
