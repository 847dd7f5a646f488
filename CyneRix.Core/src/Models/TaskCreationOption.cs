namespace CyneRix.Core.Models;

/// <summary>
/// What ISystemTaskScheduler.CreateScheduledTask registers: a task that runs Executable with
/// Arguments daily or weekly (on DayOfWeek), first at StartTime.
/// </summary>
public class TaskCreationOption
{
    public string Name { get; set; }

    public string Description { get; set; }

    public string Executable { get; set; }

    public string Arguments { get; set; }

    public TaskRepeatOption RepeatOption { get; set; }

    public DayOfWeek DayOfWeek { get; set; }

    public DateTime StartTime { get; set; }

    public bool IsEnabled { get; set; }

    /// <summary>
    /// Run as soon as possible after a start time was missed.
    /// </summary>
    public bool IsRunWhenAvailable { get; set; }

    /// <summary>
    /// Run whether the user is logged on or not; otherwise only in the user's session.
    /// </summary>
    public bool RunWhenLoggedOrNot { get; set; }

    /// <summary>
    /// The self-update task: runs this program with "/update" every day at noon, or as soon as
    /// possible after a missed run, in the user's session, so the updated client is started
    /// where the user sees it.
    /// </summary>
    public static TaskCreationOption GetDefaultOptionForSelfUpdateScheduler()
    {
        return new TaskCreationOption
        {
            Name = "RallaTix Home Updater - Self Updater",
            Description = "Keeps RallaTix Home Updater up to date",
            Executable = Environment.ProcessPath,
            Arguments = "/update",
            RepeatOption = TaskRepeatOption.Daily,
            DayOfWeek = DateTime.Today.DayOfWeek,
            StartTime = DateTime.Today.AddHours(12),
            IsEnabled = true,
            IsRunWhenAvailable = true,
            RunWhenLoggedOrNot = false
        };
    }
}
