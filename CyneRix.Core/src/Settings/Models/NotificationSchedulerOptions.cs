namespace CyneRix.Core.Settings.Models;

/// <summary>
/// Choices of the check-apps notification: popup durations in seconds ("Always" keeps the popup
/// open) and toast expirations in minutes ("Never" keeps the toast).
/// </summary>
public static class NotificationSchedulerOptions
{
    public static IEnumerable<string> Durations { get; } = ["10", "30", "60", "120", "Always"];

    public static IEnumerable<string> WncExpirations { get; } = ["30", "60", "120", "240", "480", "Never"];
}
