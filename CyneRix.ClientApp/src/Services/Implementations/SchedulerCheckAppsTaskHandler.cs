/*
 * Checks the installed apps for updates on a scheduled run and tells the user about any outdated
 * ones, either with a Windows toast or with an in-app popup, depending on the notification
 * scheduler settings. HandleAsync first clears old toasts, then loads app metadata into the
 * application manager and filters for outdated apps that have auto-scan and auto-update enabled.
 * It then builds a message for one app or several. Only the popup path waits for the user, who can
 * open the app or dismiss it. Notification timing comes from string settings, which can hold a
 * number or a special keyword.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Toolkit.Uwp.Notifications;
using CyneRix.ClientApp.Localization;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Popups;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.ClientApp.ViewModels;
using CyneRix.Core.Extensions;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ILogger = CyneRix.Core.Services.Interfaces.ILogger;

namespace CyneRix.ClientApp.Services.Implementations;

public class SchedulerCheckAppsTaskHandler : ISchedulerCheckAppsTaskHandler
{
    /// <summary>
    /// Fallback toast lifetime in minutes, used when the setting is missing or not a number.
    /// </summary>
    private const int DefaultNotificationExpiration = 120;
    /// <summary>
    /// Fallback popup display time in seconds; it is multiplied by 1000 before use.
    /// </summary>
    private const int DefaultNotificationDuration = 30;

    private readonly IApplicationManager applicationManager;
    private readonly IApplicationService applicationService;
    private readonly IConfiguration configuration;
    private readonly ISettingsManager settingsManager;
    private readonly ILogger logger;

    /// <summary>
    /// Replaced on each popup call and completed by whichever popup event fires first.
    /// </summary>
    private TaskCompletionSource<bool>? taskCompletionSource = null;
    private NotificationPopup? notificationPopup = null;

    public SchedulerCheckAppsTaskHandler(IApplicationManager applicationManager, IConfiguration configuration, IApplicationService applicationService,
        ISettingsManager settingsManager, ILogger logger)
    {
        this.applicationManager = applicationManager;
        this.applicationService = applicationService;
        this.configuration = configuration;
        this.settingsManager = settingsManager;
        this.logger = logger;
    }

    /// <summary>
    /// Returns true only when the user activated the popup. An empty result, the toast path, a
    /// dismissal, a timeout and any exception all return false.
    /// </summary>
    public async Task<bool> HandleAsync()
    {
        try
        {
            logger.LogInfo(message: "Check Apps from Scheduled Task has been started.");

            // Clears toasts left from earlier runs so that old notifications do not pile up next
            // to the new one.
            ToastNotificationManagerCompat.History.Clear();

            var outdatedApps = await GetOutdatedAppsAsync();
            if (!outdatedApps.Any())
            {
                logger.LogInfo(message: "All apps are up to date.");

                return false;
            }

            // One app puts its name in the message, for example "AppX". Several apps put only the
            // count, for example 3.
            var outdatedAppsMessage = outdatedApps.Count() == 1
                ? string.Format(TranslationSource.Instance[".Dialogs_Notification_SingleAppMessage"], outdatedApps.First().Name)
                : string.Format(format: TranslationSource.Instance[".Dialogs_Notification_MultipleAppsMessage_Format"], arg0: outdatedApps.Count());

            logger.LogInfo(message: $"Notify user about {outdatedApps.Count()} outdated app(s).");

            var isOpenHomeUpdaterAction = settingsManager.GetNotificationScheduler()?.UseWnc == true
                ? await ShowOutdatedAppsWncNotificationAsync(message: outdatedAppsMessage)
                : await ShowOutdatedAppsNotificationAsync(message: outdatedAppsMessage);

            return isOpenHomeUpdaterAction;
        }
        catch (Exception exception)
        {
            logger.LogError(message: $"Unable to check apps due to an error {exception.Message}.", exception: exception);

            return false;
        }
        finally
        {
            logger.LogInfo(message: "Check Apps from Scheduled Task has been finished.");
        }
    }

    /// <summary>
    /// The apps must be initialized from fresh metadata before GetApps can report their status.
    /// ToList evaluates the filter once, so the later Any, Count and First calls do not query the
    /// apps again.
    /// </summary>
    private async Task<IEnumerable<ApplicationViewModelBase>> GetOutdatedAppsAsync()
    {
        var applicationMetadata = await applicationService.GetApplicationMetadataAsync(configuration.GetSecret());
        applicationManager.InitializeApps(applicationMetadata);

        return applicationManager.GetApps("My Apps").OfType<InstalledApplicationViewModel>().Where(a =>
            a.Status == Status.OutDated && a.IsAutoScanEnabled && a.IsAutoUpdateEnabled).ToList();
    }

    /// <summary>
    /// Shows the toast without waiting for a click, so it always returns false. An expiration of 0
    /// means "Never" and becomes DateTimeOffset.MaxValue.
    /// </summary>
    private async Task<bool> ShowOutdatedAppsWncNotificationAsync(string message)
    {
        var expiration = GetExpirationInMinutes();
        new ToastContentBuilder()
            .AddText(text: message)
            .AddText(text: TranslationSource.Instance[".Dialogs_Notification_OpenAction_Header"])
            .SetToastDuration(ToastDuration.Long)
            .SetProtocolActivation(protocol: new Uri(uriString: "homeupdater://"))
            .Show(toast => { toast.ExpirationTime = expiration == 0 ? DateTimeOffset.MaxValue : DateTimeOffset.Now.AddMinutes(expiration); });

        return await Task.FromResult(false);
    }

    private async Task<bool> ShowOutdatedAppsNotificationAsync(string message)
    {
        // TrySetResult is used in every handler, so only the first of the activate, dismiss or
        // auto-close events decides the result. Any later event is ignored.
        taskCompletionSource = new TaskCompletionSource<bool>();

        var duration = GetDurationInMilliseconds();
        notificationPopup = new NotificationPopup(message: message, title: TranslationSource.Instance[".Dialogs_Notification_OpenAction_Header"],
            duration: duration);

        notificationPopup.ActivatePopup += (sender, e) =>
        {
            logger.LogInfo(message: "Open Home Updater from notification");
            taskCompletionSource.TrySetResult(true);
        };

        notificationPopup.DismissPopup += (sender, e) =>
        {
            logger.LogInfo(message: "Notification was dismissed by the user");
            taskCompletionSource.TrySetResult(false);
        };

        notificationPopup.AutoClosePopup += (sender, e) =>
        {
            // The duration is stored in milliseconds, so dividing by 1000 logs seconds; 30000 is
            // logged as 30.
            logger.LogInfo(message: $"Notification was dismissed by timeout ({duration / 1000} seconds)");
            taskCompletionSource.TrySetResult(false);
        };

        notificationPopup.ShowDialog();

        // Completes only after one of the three popup events has fired.
        return await taskCompletionSource.Task;
    }

    /// <summary>
    /// "Never" gives 0, meaning no expiration. "45" gives 45. Text that is not a number, or a
    /// missing setting, gives 120.
    /// </summary>
    private int GetExpirationInMinutes()
    {
        var notificationExpiration = settingsManager.GetNotificationScheduler()?.WncExpiration ?? DefaultNotificationExpiration.ToString();
        if (string.Equals(notificationExpiration, "Never", StringComparison.OrdinalIgnoreCase))
        {
            return 0;
        }

        if (!int.TryParse(notificationExpiration, out var expiration))
        {
            expiration = DefaultNotificationExpiration;
        }

        return expiration;
    }

    /// <summary>
    /// "Always" gives 0. "15" gives 15000 milliseconds. Text that is not a number, or a missing
    /// setting, gives 30000.
    /// </summary>
    private int GetDurationInMilliseconds()
    {
        var notificationDuration = settingsManager.GetNotificationScheduler()?.PopupDuration ?? DefaultNotificationDuration.ToString();
        if (string.Equals(notificationDuration, "Always", StringComparison.OrdinalIgnoreCase))
        {
            return 0;
        }

        if (!int.TryParse(notificationDuration, out var duration))
        {
            duration = DefaultNotificationDuration;
        }

        return duration * 1000;
    }
}
