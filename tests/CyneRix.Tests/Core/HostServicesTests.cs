using CyneRix.Core.Models;
using CyneRix.Core.Services.Implementations;
using CyneRix.Core.System;
using Microsoft.Win32.TaskScheduler;
using Xunit;

namespace CyneRix.Tests.Core;

public class HostServicesTests
{
    [Fact]
    public void RestoringTheDesktopSnapshotRemovesOnlyShortcutsAddedAfterIt()
    {
        // On Linux the desktop folder is read from XDG_DESKTOP_DIR.
        var desktopFolder = Directory.CreateTempSubdirectory().FullName;
        var previous = Environment.GetEnvironmentVariable("XDG_DESKTOP_DIR");
        Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktopFolder);
        try
        {
            var before = Path.Combine(desktopFolder, "Before.lnk");
            var added = Path.Combine(desktopFolder, "Added.lnk");
            File.WriteAllText(before, "");
            var desktop = new Desktop("App", new FileLogger(desktopFolder));

            var snapshot = desktop.GetDesktopSnapshot();
            File.WriteAllText(added, "");
            desktop.RestoreDesktopSnapshot(Shortcuts.Empty());
            Assert.True(File.Exists(added));

            desktop.RestoreDesktopSnapshot(snapshot);
            Assert.True(File.Exists(before));
            Assert.False(File.Exists(added));
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", previous);
            Directory.Delete(desktopFolder, true);
        }
    }

    [Fact]
    public void TriggersTurnBackIntoSchedulesAndRunCommandsSplitIntoFileAndArguments()
    {
        var weekly = new WeeklyTrigger(DaysOfTheWeek.Wednesday) { StartBoundary = new DateTime(2024, 1, 1, 19, 30, 0) };
        var scheduler = WindowsTaskScheduler.ToScheduler(weekly, "/AUTO", true, true, TaskLogonType.S4U);

        Assert.Equal((TaskRepeatOption.Weekly, DayOfWeek.Wednesday, "07:30 PM"), (scheduler.RepeatOption, scheduler.DayOfWeek, scheduler.Time));
        Assert.True(scheduler.IsTaskVisible && scheduler.IsActive && scheduler.IsRunAsap && scheduler.RunWhenLoggedOrNot);

        var daily = WindowsTaskScheduler.ToScheduler(new DailyTrigger { StartBoundary = new DateTime(2024, 1, 2, 7, 0, 0) }, "/silent", false, false, TaskLogonType.InteractiveToken);
        Assert.Equal((TaskRepeatOption.Daily, DayOfWeek.Tuesday, false, false), (daily.RepeatOption, daily.DayOfWeek, daily.IsTaskVisible, daily.RunWhenLoggedOrNot));

        Assert.Equal((@"C:\Program Files\App\app.exe", "-min"), StartupManager.SplitCommandLine("\"C:\\Program Files\\App\\app.exe\" -min"));
        Assert.Equal((@"C:\Program Files\App\app.exe", "/tray x"), StartupManager.SplitCommandLine(@"C:\Program Files\App\app.exe /tray x"));
        Assert.Equal((@"C:\tools\run.bat", "now"), StartupManager.SplitCommandLine(@"C:\tools\run.bat now"));
    }
}
