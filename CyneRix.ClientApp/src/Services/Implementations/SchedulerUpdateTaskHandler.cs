/*
 * Handles the self-update scheduled task: starts the external updater in the background through the
 * update manager; the app shuts down after it returns.
 */
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Services.Interfaces;

namespace CyneRix.ClientApp.Services.Implementations;

public class SchedulerUpdateTaskHandler : ISchedulerUpdateTaskHandler
{
    private readonly IUpdateManager updateManager;
    private readonly ILogger logger;

    public SchedulerUpdateTaskHandler(IUpdateManager updateManager, ILogger logger)
    {
        this.updateManager = updateManager;
        this.logger = logger;
    }

    public Task UpdateAsync()
    {
        try
        {
            logger.LogInfo("Self Update from Scheduled Task has been started.");
            updateManager.RunBackgroundUpdater();
        }
        catch (Exception ex)
        {
            logger.LogError($"Unable to run the updater due to an error {ex.Message}.", ex);
        }

        return Task.CompletedTask;
    }
}
