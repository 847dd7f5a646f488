using CyneRix.Core.Settings.Models;

namespace CyneRix.Core.Models;

/// <summary>
/// What ISystemTaskScheduler.CreateHourlyScheduledTask registers: a task that runs Executable
/// with Arguments every HoursInterval hours from StartTime (RepeatOption and DayOfWeek are not
/// used). The notification members carry the popup and toast settings that go with the task.
/// </summary>
public class HourlyTaskCreationOption : TaskCreationOption
{
    public int HoursInterval { get; set; }

    public bool UseWnc { get; set; }

    public string NotificationDurationSeconds { get; set; }

    public string NotificationExpirationMinutes { get; set; }

    /// <summary>
    /// The check-apps notification task: runs this program with "/checkapps" in the user's
    /// session (it shows a popup or a toast), with the recommended notification settings.
    /// </summary>
    public static HourlyTaskCreationOption GetDefaultOptionForNotificationScheduler()
    {
        var recommended = NotificationScheduler.GetRecommended();

        return new HourlyTaskCreationOption
        {
            Name = "RallaTix Home Updater - Check Apps",
            Description = "Tells about app updates found by RallaTix Home Updater",
            Executable = Environment.ProcessPath,
            Arguments = "/checkapps",
            StartTime = DateTime.Now,
            IsEnabled = recommended.IsTaskEnabled,
            HoursInterval = recommended.CheckInterval,
            UseWnc = recommended.UseWnc,
            NotificationDurationSeconds = recommended.PopupDuration,
            NotificationExpirationMinutes = recommended.WncExpiration
        };
    }
}
