using CyneRix.Core.Models;
using CyneRix.Core.Settings.Models;
using Xunit;

namespace CyneRix.Tests.Core;

public class SchedulerTests
{
    [Fact]
    public void CloneIsEqualUntilAValueChanges()
    {
        var scheduler = Scheduler.GetRecommended();
        var clone = scheduler.Clone();

        Assert.Equal(scheduler, clone);
        clone.Time = "08:00 AM";
        Assert.NotEqual(scheduler, clone);
    }

    [Fact]
    public void StartIsTheNextMatchingDayAtTheChosenTime()
    {
        var now = DateTime.Now;
        var time = Scheduler.ParseTimestamp("07:30 PM");

        var weekly = Scheduler.GetStartDateTime(TaskRepeatOption.Weekly, DayOfWeek.Monday, time);
        var daily = Scheduler.GetStartDateTime(TaskRepeatOption.Daily, DayOfWeek.Monday, time);

        Assert.Equal(DayOfWeek.Monday, weekly.DayOfWeek);
        Assert.InRange(weekly, now, now.AddDays(7));
        Assert.InRange(daily, now, now.AddDays(1));
        Assert.Equal(new TimeSpan(19, 30, 0), daily.TimeOfDay);
    }

    [Fact]
    public void ParseTimestampReadsTheSchedulerScreenTime()
    {
        Assert.Equal(DateTime.Today.AddHours(19.5), Scheduler.ParseTimestamp("07:30 PM"));
        Assert.Equal(DateTime.Today.AddMinutes(30), Scheduler.ParseTimestamp("12:30 AM"));
        Assert.Throws<FormatException>(() => Scheduler.ParseTimestamp("half past seven"));
    }
}
