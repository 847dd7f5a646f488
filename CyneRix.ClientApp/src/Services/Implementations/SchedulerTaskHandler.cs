/*
 * Handles the "/silent" scheduled task: fetches the catalog, builds the app lists, and updates
 * silently every installed app that is outdated and has scan and auto-update on, through the
 * installer pipeline; it returns once the pipeline has finished every update.
 */
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.ClientApp.ViewModels;
using CyneRix.Core.Extensions;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using Microsoft.Extensions.Configuration;
using ILogger = CyneRix.Core.Services.Interfaces.ILogger;

namespace CyneRix.ClientApp.Services.Implementations;

public class SchedulerTaskHandler : ISchedulerTaskHandler
{
    private readonly IApplicationManager applicationManager;
    private readonly IApplicationService applicationService;
    private readonly IInstallerPipeline installerPipeline;
    private readonly IConfiguration configuration;
    private readonly ISettingsManager settingsManager;
    private readonly ILogger logger;

    public SchedulerTaskHandler(IApplicationManager applicationManager, IApplicationService applicationService, IInstallerPipeline installerPipeline,
        IConfiguration configuration, ISettingsManager settingsManager, ILogger logger)
    {
        this.applicationManager = applicationManager;
        this.applicationService = applicationService;
        this.installerPipeline = installerPipeline;
        this.configuration = configuration;
        this.settingsManager = settingsManager;
        this.logger = logger;
    }

    public async Task HandleAsync()
    {
        try
        {
            logger.LogInfo("Update Apps from Scheduled Task has been started.");

            var applicationMetadata = await applicationService.GetApplicationMetadataAsync(configuration.GetSecret());
            applicationManager.InitializeApps(applicationMetadata);

            var outdatedApps = applicationManager.GetApps("My Apps").OfType<InstalledApplicationViewModel>()
                .Where(a => a.Status == Status.OutDated && a.IsAutoScanEnabled && a.IsAutoUpdateEnabled).ToList();
            if (outdatedApps.Count == 0)
            {
                logger.LogInfo("All apps are up to date.");
                return;
            }

            var technicalSettings = settingsManager.GetTechnicalSettings();
            var downloadSettings = settingsManager.GetDownloadSettings();
            var commandArgs = outdatedApps.Select(app =>
            {
                app.GenerateCancelationToken();
                var args = app.GenerateInstallCommandArgs(technicalSettings, downloadSettings, GetProgress(app), technicalSettings.IsAutoAppsCloseBeforeUpdate);
                // The task runs without a window, so the installers run with their silent arguments.
                args.SilentInstall = true;
                return args;
            }).ToArray();

            logger.LogInfo($"Updating {commandArgs.Length} outdated app(s).");
            await installerPipeline.EnqueueAsync(commandArgs);
        }
        catch (Exception exception)
        {
            logger.LogError($"Unable to update apps due to an error {exception.Message}.", exception);
        }
        finally
        {
            logger.LogInfo("Update Apps from Scheduled Task has been finished.");
        }
    }

    private Progress<(InstallationStatus status, ProgressArgs args)> GetProgress(ApplicationViewModelBase app)
    {
        return new Progress<(InstallationStatus status, ProgressArgs args)>(p =>
        {
            if (p.status is InstallationStatus.Installed or InstallationStatus.Failed or InstallationStatus.Cancelled)
            {
                logger.LogInfo($"[{app.Name}]: Update {p.status}.");
            }
        });
    }
}
