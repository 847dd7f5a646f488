/*
 * Decides whether to offer a prompt for scheduling automatic app updates and, when the user
 * accepts, turns the popup's choices into a scheduled system task. ShowSchedulerReminder dims the
 * active window, opens the popup modally and routes its save and close events to OnSave and
 * OnClose. Both handlers store the user's reminder preference in the registry and report
 * telemetry.
 */
using System;
using System.Windows;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Localization;
using CyneRix.ClientApp.Popups;
using CyneRix.ClientApp.Services.Extensions;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Controls.Dialogs;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using CyneRix.Core.Settings.Models;

namespace CyneRix.ClientApp.Services.Implementations;

public class Reminder : IReminder
{
    /// <summary>
    /// A fixed task name is used both to check for an existing task and to create one, so the
    /// reminder stops being offered once the task exists.
    /// </summary>
    private const string TaskName = "RallaTix Home Updater - Update Apps";

    private readonly IRegistryManager registryManager;
    private readonly ISystemTaskScheduler taskScheduler;
    private readonly IDialogService dialogService;
    private readonly ISettingsManager settingsManager;
    private readonly ITelemetry telemetry;
    private readonly ILogger logger;

    public Reminder(IRegistryManager registryManager, ISystemTaskScheduler taskScheduler, IDialogService dialogService,
                    ISettingsManager settingsManager, ITelemetry telemetry, ILogger logger)
    {
        this.registryManager = registryManager;
        this.taskScheduler = taskScheduler;
        this.dialogService = dialogService;
        this.settingsManager = settingsManager;
        this.telemetry = telemetry;
        this.logger = logger;
    }

    /// <summary>
    /// True only when the registry reminder flag is set and no task named TaskName exists yet.
    /// </summary>
    public bool IsReminderEnabled()
    {
        return registryManager.IsShowReminder() && !taskScheduler.IsTaskExists(TaskName);
    }

    public void ShowSchedulerReminder()
    {
        Window? ownerWindow = Application.Current.GetActiveWindow();
        (ownerWindow as IBackgroundWindow)?.ShowOverlay();

        var schedulerPopup = new SchedulerPopup
                             {
                                 Owner = ownerWindow
                             };
        schedulerPopup.OnClose += (s, e) => OnClose(e);
        schedulerPopup.OnSave += (s, e) => OnSave(e);
        // ShowDialog blocks until the popup closes, so the overlay is hidden only after the popup
        // is gone.
        schedulerPopup.ShowDialog();

        (ownerWindow as IBackgroundWindow)?.HideOverlay();
    }

    private void OnSave(SchedulerArgs args)
    {
        try
        {
            // Starts from the recommended scheduler settings and overrides only the day, the
            // repeat option and the time with the popup's choices.
            var scheduler = Scheduler.GetRecommended();
            scheduler.DayOfWeek = args.Day;
            scheduler.RepeatOption = args.TaskRepeatOption;
            scheduler.Time = args.Time;

            // The task relaunches this executable, with /auto when the scheduler is set visible
            // and /silent otherwise; its start moment is derived from the repeat option, the day
            // and the parsed time.
            var taskCreationOption = new TaskCreationOption
                                     {
                                         Name = TaskName,
                                         DayOfWeek = scheduler.DayOfWeek,
                                         Arguments = scheduler.IsTaskVisible ? "/auto" : "/silent",
                                         RepeatOption = scheduler.RepeatOption,
                                         IsEnabled = scheduler.IsTaskEnabled,
                                         Executable = Environment.ProcessPath,
                                         StartTime = Scheduler.GetStartDateTime(scheduler.RepeatOption, scheduler.DayOfWeek,
                                                                                Scheduler.ParseTimestamp(scheduler.Time)),
                                         RunWhenLoggedOrNot = scheduler.RunWhenLoggedOrNot,
                                         Description = "Contoso apps updating scheduler task",
                                         IsRunWhenAvailable = scheduler.IsRunAsap
                                     };
            // The task is created before the settings and the reminder flag are saved, so if
            // creation throws, neither is stored and the only results are an alert and a log
            // entry.
            taskScheduler.CreateScheduledTask(taskCreationOption);
            settingsManager.SetScheduler(scheduler);

            registryManager.SetIsShowReminder(args.ShowReminder);
            dialogService.ShowInfo(TranslationSource.Instance[".Dialogs_SchedulerReminder_TaskCreated_Title"],
                                   TranslationSource.Instance[".Dialogs_SchedulerReminder_TaskCreated_Message"]);
            logger.LogInfo("Task RallaTix Home Updater - Update Apps has been created from startup reminder popup.");
            telemetry.ReportSchedulerTelemetry(TaskName, "Yes", "Reminder Popup", scheduler);
        }
        catch (Exception ex)
        {
            dialogService.ShowAlert(string.Format(TranslationSource.Instance[".Errors_FailedToCreateTask_MessageFormat"], TaskName, ex.Message));
            logger.LogException(ex);
        }
    }

    private void OnClose(CancelArgs args)
    {
        // Closing without saving still records telemetry with the close source and stores the
        // popup's reminder choice.
        telemetry.ReportSchedulerTelemetry(TaskName, args.Source, "Reminder Popup");
        registryManager.SetIsShowReminder(args.ShowReminder);
    }
}
