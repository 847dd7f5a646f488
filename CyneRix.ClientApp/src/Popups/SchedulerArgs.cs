/*
 * What the scheduler reminder popup saves: the day, repeat option and time of the update task, and
 * whether the reminder may be shown again.
 */
using CyneRix.Core.Models;

namespace CyneRix.ClientApp.Popups;

public class SchedulerArgs : EventArgs
{
    public DayOfWeek Day { get; set; }

    public TaskRepeatOption TaskRepeatOption { get; set; }

    public string Time { get; set; }

    public bool ShowReminder { get; set; }
}
