using System.Globalization;
using System.Security.Principal;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings.Models;
using Microsoft.Win32.TaskScheduler;

namespace CyneRix.Core.Services.Implementations;

/// <summary>
/// Creates, reads, switches and removes the client's tasks in the root folder of Windows Task
/// Scheduler. Every task runs the given program with the highest privileges (the client asks for
/// administrator rights) as the current user: interactively, or with "run whether the user is
/// logged on or not" (S4U) when asked. Tasks also start on battery and are not stopped after a
/// time limit, since each one starts the client, which may stay open.
/// </summary>
public class WindowsTaskScheduler : ISystemTaskScheduler
{
    public ScheduledTaskInfo GetScheduledTaskInfo(string taskName)
    {
        using var taskService = new TaskService();
        using var task = taskService.GetTask(taskName);

        if (task == null)
        {
            return ScheduledTaskInfo.Empty();
        }

        var definition = task.Definition;

        return new ScheduledTaskInfo
        {
            IsEnabled = task.Enabled,
            LastRun = ToNullable(task.LastRunTime),
            NextRun = ToNullable(task.NextRunTime),
            MissedRuns = task.NumberOfMissedRuns,
            ActionInfo = string.Join(Environment.NewLine, definition.Actions.Select(action => action.ToString())),
            User = definition.Principal.Account,
            CreatedTime = ToNullable(definition.RegistrationInfo.Date),
            RunWhenAvailable = definition.Settings.StartWhenAvailable
        };
    }

    public bool IsTaskExists(string taskName)
    {
        using var taskService = new TaskService();
        using var task = taskService.GetTask(taskName);

        return task != null;
    }

    /// <summary>
    /// Creates the task, or replaces the one with the same name, with a daily or weekly trigger
    /// as the repeat option says, first firing at StartTime.
    /// </summary>
    public void CreateScheduledTask(TaskCreationOption option)
    {
        Register(option, CreateTrigger(option.RepeatOption, option.DayOfWeek, option.StartTime));
    }

    /// <summary>
    /// Creates the task, or replaces it, with a trigger at StartTime repeated every HoursInterval
    /// hours for ever.
    /// </summary>
    public void CreateHourlyScheduledTask(HourlyTaskCreationOption option)
    {
        var trigger = new TimeTrigger(option.StartTime);
        trigger.Repetition.Interval = TimeSpan.FromHours(option.HoursInterval);

        Register(option, trigger);
    }

    /// <summary>
    /// Creates a task that starts the client minimized when the current user logs on.
    /// </summary>
    public void CreateStartupTask(string taskName)
    {
        var option = new TaskCreationOption
        {
            Name = taskName,
            Description = "Starts RallaTix Home Updater when the user logs on",
            Executable = Environment.ProcessPath,
            Arguments = "/minimized",
            IsEnabled = true
        };

        Register(option, new LogonTrigger { UserId = WindowsIdentity.GetCurrent().Name });
    }

    /// <returns>False when there is no such task.</returns>
    public bool UpdateTaskWhenExists(string taskName, bool isEnabled)
    {
        using var taskService = new TaskService();
        using var task = taskService.GetTask(taskName);

        if (task == null)
        {
            return false;
        }

        task.Enabled = isEnabled;
        return true;
    }

    /// <summary>
    /// Sets the repetition interval of every trigger of the task; a missing task is left alone.
    /// </summary>
    public void UpdateIntervalForHourlyScheduledTask(string taskName, int hours)
    {
        using var taskService = new TaskService();
        using var task = taskService.GetTask(taskName);

        if (task == null)
        {
            return;
        }

        foreach (var trigger in task.Definition.Triggers)
        {
            trigger.Repetition.Interval = TimeSpan.FromHours(hours);
        }

        task.RegisterChanges();
    }

    public void RemoveScheduledTask(string taskName)
    {
        using var taskService = new TaskService();
        taskService.RootFolder.DeleteTask(taskName, false);
    }

    /// <summary>
    /// Moves a task of an older version to its new name: the old task's schedule and options are
    /// read back into a Scheduler, the task is created again under the new name running this
    /// program, and the old task is deleted.
    /// </summary>
    /// <param name="options">Not used: the new task always takes the old task's schedule (the client passes null).</param>
    /// <returns>The migrated schedule, or null when there is no old task.</returns>
    public Scheduler MigrateTaskWhenExists(string oldTaskName, string newTaskName, object options)
    {
        using var taskService = new TaskService();
        using var oldTask = taskService.GetTask(oldTaskName);

        if (oldTask == null)
        {
            return null;
        }

        var definition = oldTask.Definition;
        var trigger = definition.Triggers.First();
        var scheduler = ToScheduler(
            trigger,
            definition.Actions.OfType<ExecAction>().FirstOrDefault()?.Arguments,
            oldTask.Enabled,
            definition.Settings.StartWhenAvailable,
            definition.Principal.LogonType);

        CreateScheduledTask(new TaskCreationOption
        {
            Name = newTaskName,
            Description = definition.RegistrationInfo.Description,
            Executable = Environment.ProcessPath,
            Arguments = scheduler.IsTaskVisible ? "/auto" : "/silent",
            RepeatOption = scheduler.RepeatOption,
            DayOfWeek = scheduler.DayOfWeek,
            StartTime = trigger.StartBoundary,
            IsEnabled = scheduler.IsTaskEnabled,
            IsRunWhenAvailable = scheduler.IsRunAsap,
            RunWhenLoggedOrNot = scheduler.RunWhenLoggedOrNot
        });

        oldTask.Folder.DeleteTask(oldTask.Name, false);
        return scheduler;
    }

    /// <summary>
    /// Reads a task's trigger and options back into the schedule the settings keep: a weekly
    /// trigger gives its first day, any other trigger is taken as daily; the time is written as
    /// "hh:mm tt"; "/auto" in the arguments means a visible run; any logon type other than the
    /// interactive one means "run whether the user is logged on or not".
    /// </summary>
    public static Scheduler ToScheduler(Trigger trigger, string arguments, bool isEnabled, bool startWhenAvailable, TaskLogonType logonType)
    {
        var weekly = trigger as WeeklyTrigger;

        return new Scheduler
        {
            RepeatOption = weekly == null ? TaskRepeatOption.Daily : TaskRepeatOption.Weekly,
            DayOfWeek = weekly == null
                ? trigger.StartBoundary.DayOfWeek
                : Enum.GetValues<DayOfWeek>().First(day => weekly.DaysOfWeek.HasFlag(ToDaysOfTheWeek(day))),
            Time = trigger.StartBoundary.ToString("hh:mm tt", CultureInfo.InvariantCulture),
            IsActive = isEnabled,
            IsTaskEnabled = isEnabled,
            IsTaskVisible = arguments?.Contains("/auto", StringComparison.OrdinalIgnoreCase) ?? false,
            IsRunAsap = startWhenAvailable,
            RunWhenLoggedOrNot = logonType != TaskLogonType.InteractiveToken
        };
    }

    private static Trigger CreateTrigger(TaskRepeatOption repeatOption, DayOfWeek dayOfWeek, DateTime startTime)
    {
        return repeatOption == TaskRepeatOption.Daily
            ? new DailyTrigger { StartBoundary = startTime }
            : new WeeklyTrigger(ToDaysOfTheWeek(dayOfWeek)) { StartBoundary = startTime };
    }

    // DaysOfTheWeek flags run from Sunday = 1 to Saturday = 64, in DayOfWeek's order.
    private static DaysOfTheWeek ToDaysOfTheWeek(DayOfWeek day) => (DaysOfTheWeek)(1 << (int)day);

    private static DateTime? ToNullable(DateTime value) => value == DateTime.MinValue ? null : value;

    private static void Register(TaskCreationOption option, Trigger trigger)
    {
        using var taskService = new TaskService();
        var definition = taskService.NewTask();

        definition.RegistrationInfo.Description = option.Description;
        definition.Principal.RunLevel = TaskRunLevel.Highest;
        definition.Settings.Enabled = option.IsEnabled;
        definition.Settings.StartWhenAvailable = option.IsRunWhenAvailable;
        definition.Settings.DisallowStartIfOnBatteries = false;
        definition.Settings.StopIfGoingOnBatteries = false;
        definition.Settings.ExecutionTimeLimit = TimeSpan.Zero;
        definition.Triggers.Add(trigger);
        definition.Actions.Add(new ExecAction(option.Executable, option.Arguments, Path.GetDirectoryName(option.Executable)));

        taskService.RootFolder.RegisterTaskDefinition(
            option.Name,
            definition,
            TaskCreation.CreateOrUpdate,
            WindowsIdentity.GetCurrent().Name,
            null,
            option.RunWhenLoggedOrNot ? TaskLogonType.S4U : TaskLogonType.InteractiveToken);
    }
}
