namespace CyneRix.Core.Models;

/// <summary>
/// What Windows Task Scheduler reports about one task. Empty() stands for a task that does not
/// exist: IsEmpty is true and every other member keeps its default.
/// </summary>
public class ScheduledTaskInfo
{
    public bool IsEmpty { get; private set; }

    public bool IsEnabled { get; set; }

    public DateTime? LastRun { get; set; }

    public DateTime? NextRun { get; set; }

    public int MissedRuns { get; set; }

    /// <summary>
    /// Command line of the task's actions (program and arguments).
    /// </summary>
    public string ActionInfo { get; set; }

    public string User { get; set; }

    public DateTime? CreatedTime { get; set; }

    public bool RunWhenAvailable { get; set; }

    public static ScheduledTaskInfo Empty() => new() { IsEmpty = true };
}
