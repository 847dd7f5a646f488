namespace CyneRix.Core.Settings.Models;

/// <summary>
/// The hourly check-apps task: every CheckInterval hours it shows a popup for PopupDuration
/// seconds, or a Windows toast (UseWnc) that expires after WncExpiration minutes; the strings are
/// values of NotificationSchedulerOptions.
/// </summary>
public class NotificationScheduler
{
    public bool IsTaskEnabled { get; set; }

    public int CheckInterval { get; set; }

    public string PopupDuration { get; set; }

    public string WncExpiration { get; set; }

    public bool UseWnc { get; set; }

    public static NotificationScheduler GetRecommended() => new()
    {
        IsTaskEnabled = true,
        CheckInterval = 4,
        PopupDuration = "30",
        WncExpiration = "120",
        UseWnc = false
    };
}
