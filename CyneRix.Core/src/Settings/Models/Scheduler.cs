using System.Globalization;
using CyneRix.Core.Models;

namespace CyneRix.Core.Settings.Models;

/// <summary>
/// The apps-update task as the scheduler screen edits it. Time is the screen's "hh:mm tt" text
/// with an AM/PM designator, e.g. "07:30 PM". Two schedulers are equal when all their values are,
/// which is how the screens detect changes.
/// </summary>
public class Scheduler
{
    public bool IsActive { get; set; }

    public TaskRepeatOption RepeatOption { get; set; }

    public DayOfWeek DayOfWeek { get; set; }

    public string Time { get; set; }

    public bool IsTaskEnabled { get; set; }

    public bool IsTaskVisible { get; set; }

    public bool IsRunAsap { get; set; }

    public bool RunWhenLoggedOrNot { get; set; }

    public Scheduler Clone() => (Scheduler)MemberwiseClone();

    public override bool Equals(object obj) =>
        obj is Scheduler other && IsActive == other.IsActive && RepeatOption == other.RepeatOption &&
        DayOfWeek == other.DayOfWeek && Time == other.Time && IsTaskEnabled == other.IsTaskEnabled &&
        IsTaskVisible == other.IsTaskVisible && IsRunAsap == other.IsRunAsap && RunWhenLoggedOrNot == other.RunWhenLoggedOrNot;

    public override int GetHashCode() =>
        HashCode.Combine(IsActive, RepeatOption, DayOfWeek, Time, IsTaskEnabled, IsTaskVisible, IsRunAsap, RunWhenLoggedOrNot);

    public static Scheduler GetRecommended() => new()
    {
        IsActive = true,
        RepeatOption = TaskRepeatOption.Weekly,
        DayOfWeek = DayOfWeek.Wednesday,
        Time = "07:30 PM",
        IsTaskEnabled = true,
        IsTaskVisible = false,
        IsRunAsap = true,
        RunWhenLoggedOrNot = false
    };

    /// <summary>
    /// Today's date at the given text's time of day; a text in no known format throws
    /// FormatException.
    /// </summary>
    public static DateTime ParseTimestamp(string timestamp)
    {
        var parsed = DateTime.ParseExact(timestamp, ["hh:mm tt", "h:mm tt", "HH:mm"], CultureInfo.InvariantCulture, DateTimeStyles.None);
        return DateTime.Today.Add(parsed.TimeOfDay);
    }

    /// <summary>
    /// First moment from now at time's time of day: any day for a daily task, the given weekday
    /// for a weekly one.
    /// </summary>
    public static DateTime GetStartDateTime(TaskRepeatOption repeatOption, DayOfWeek dayOfWeek, DateTime time)
    {
        var start = DateTime.Today.Add(time.TimeOfDay);
        while (start < DateTime.Now || (repeatOption == TaskRepeatOption.Weekly && start.DayOfWeek != dayOfWeek))
        {
            start = start.AddDays(1);
        }

        return start;
    }
}
