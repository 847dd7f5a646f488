using CyneRix.Core.Settings.Models;

namespace CyneRix.Core.Settings;

/// <summary>
/// Keeps the program's settings in memory by section; Save writes them to the settings file.
/// </summary>
public interface ISettingsManager
{
    void LoadSettings();

    void TryLoadFromBackup();

    void TryUploadSettingsToSystemProfile();

    void Save();

    void ResetToDefault();

    SerializableSettings ExportSettings();

    void ImportSettings(SerializableSettings settings);

    AppearanceSettings GetAppearanceSettings();

    void SetAppearanceSettings(AppearanceSettings settings);

    DownloadSettings GetDownloadSettings();

    void SetDownloadSettings(DownloadSettings settings);

    TechnicalSettings GetTechnicalSettings();

    void SetTechnicalSettings(TechnicalSettings settings);

    LoggingSettings GetLoggingSettings();

    void SetLoggingSettings(LoggingSettings settings);

    LocalizationSettings GetLocalizationSettings();

    void SetLocalizationSettings(LocalizationSettings settings);

    TemplateSettings GetTemplateSettings();

    void SetTemplateSettings(TemplateSettings settings);

    Scheduler GetScheduler();

    void SetScheduler(Scheduler scheduler);

    NotificationScheduler GetNotificationScheduler();

    void SetNotificationScheduler(NotificationScheduler scheduler);
}
