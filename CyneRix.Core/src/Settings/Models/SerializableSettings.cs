namespace CyneRix.Core.Settings.Models;

/// <summary>
/// The settings file a user exports and imports: appearance, technical options and both
/// schedulers.
/// </summary>
public class SerializableSettings
{
    public AppearanceSettings AppearanceSettings { get; set; }

    public TechnicalSettings TechnicalSettings { get; set; }

    public Scheduler Scheduler { get; set; }

    public NotificationScheduler NotificationScheduler { get; set; }

    /// <summary>
    /// True only when every section is present.
    /// </summary>
    public static bool IsValid(SerializableSettings settings) =>
        settings?.AppearanceSettings != null && settings.TechnicalSettings != null &&
        settings.Scheduler != null && settings.NotificationScheduler != null;
}
