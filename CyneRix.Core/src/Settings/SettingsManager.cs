/*
 * Keeps every settings section in memory and stores them together as one JSON file, by default
 * %ProgramData%\Northwind Labs\app-settings.json. Save writes the file and then the same text to
 * app-settings.json.bak beside it, so a file broken while being written can be restored from the
 * backup. Set methods only change the sections in memory; the program saves at exit. Settings
 * that an older version kept in the user's profile (%AppData%\Northwind Labs\app-settings.json)
 * move to the system-wide file once.
 */
using CyneRix.Core.Settings.Models;
using Newtonsoft.Json;

namespace CyneRix.Core.Settings;

public class SettingsManager : ISettingsManager
{
    private const string FolderName = "Northwind Labs";
    private const string FileName = "app-settings.json";

    private readonly object sync = new();
    private readonly string filePath;
    private readonly string backupFilePath;
    private readonly string userFilePath;
    private Sections sections = new();

    public SettingsManager()
        : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), FolderName, FileName),
               Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FolderName, FileName))
    {
    }

    public SettingsManager(string filePath, string userFilePath)
    {
        this.filePath = filePath;
        this.userFilePath = userFilePath;
        backupFilePath = filePath + ".bak";
    }

    /// <summary>
    /// Reads the settings file; without one the defaults stay. A broken file throws.
    /// </summary>
    public void LoadSettings()
    {
        lock (sync)
        {
            if (File.Exists(filePath))
            {
                sections = Read(filePath);
            }
        }
    }

    /// <summary>
    /// After a failed load: takes the backup and puts it back in place of the settings file, or
    /// falls back to the defaults when the backup is missing or broken as well.
    /// </summary>
    public void TryLoadFromBackup()
    {
        lock (sync)
        {
            try
            {
                sections = Read(backupFilePath);
                File.Copy(backupFilePath, filePath, true);
            }
            catch (Exception)
            {
                sections = new Sections();
            }
        }
    }

    public void TryUploadSettingsToSystemProfile()
    {
        if (!File.Exists(filePath) && File.Exists(userFilePath))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath)!);
            File.Copy(userFilePath, filePath);
        }
    }

    public void Save()
    {
        lock (sync)
        {
            var json = JsonConvert.SerializeObject(sections, Formatting.Indented);
            Directory.CreateDirectory(Path.GetDirectoryName(filePath)!);
            File.WriteAllText(filePath, json);
            File.WriteAllText(backupFilePath, json);
        }
    }

    public void ResetToDefault() => sections = new Sections();

    public SerializableSettings ExportSettings() => new()
    {
        AppearanceSettings = sections.AppearanceSettings,
        TechnicalSettings = sections.TechnicalSettings,
        Scheduler = sections.Scheduler,
        NotificationScheduler = sections.NotificationScheduler
    };

    public void ImportSettings(SerializableSettings settings)
    {
        sections.AppearanceSettings = settings.AppearanceSettings;
        sections.TechnicalSettings = settings.TechnicalSettings;
        sections.Scheduler = settings.Scheduler;
        sections.NotificationScheduler = settings.NotificationScheduler;
    }

    public AppearanceSettings GetAppearanceSettings() => sections.AppearanceSettings;

    public void SetAppearanceSettings(AppearanceSettings settings) => sections.AppearanceSettings = settings;

    public DownloadSettings GetDownloadSettings() => sections.DownloadSettings;

    public void SetDownloadSettings(DownloadSettings settings) => sections.DownloadSettings = settings;

    public TechnicalSettings GetTechnicalSettings() => sections.TechnicalSettings;

    public void SetTechnicalSettings(TechnicalSettings settings) => sections.TechnicalSettings = settings;

    public LoggingSettings GetLoggingSettings() => sections.LoggingSettings;

    public void SetLoggingSettings(LoggingSettings settings) => sections.LoggingSettings = settings;

    public LocalizationSettings GetLocalizationSettings() => sections.LocalizationSettings;

    public void SetLocalizationSettings(LocalizationSettings settings) => sections.LocalizationSettings = settings;

    public TemplateSettings GetTemplateSettings() => sections.TemplateSettings;

    public void SetTemplateSettings(TemplateSettings settings) => sections.TemplateSettings = settings;

    public Scheduler GetScheduler() => sections.Scheduler;

    public void SetScheduler(Scheduler scheduler) => sections.Scheduler = scheduler;

    public NotificationScheduler GetNotificationScheduler() => sections.NotificationScheduler;

    public void SetNotificationScheduler(NotificationScheduler scheduler) => sections.NotificationScheduler = scheduler;

    private static Sections Read(string path) =>
        JsonConvert.DeserializeObject<Sections>(File.ReadAllText(path)) ?? throw new JsonException($"'{path}' holds no settings.");

    /// <summary>
    /// The settings file: one member per section, each starting from its defaults (the update
    /// task's schedule starts inactive, as no task exists yet).
    /// </summary>
    private sealed class Sections
    {
        public AppearanceSettings AppearanceSettings { get; set; } = new();

        public DownloadSettings DownloadSettings { get; set; } = new();

        public TechnicalSettings TechnicalSettings { get; set; } = new();

        public LoggingSettings LoggingSettings { get; set; } = new();

        public LocalizationSettings LocalizationSettings { get; set; } = new();

        public TemplateSettings TemplateSettings { get; set; } = new();

        public Scheduler Scheduler { get; set; } = GetInactiveScheduler();

        public NotificationScheduler NotificationScheduler { get; set; } = NotificationScheduler.GetRecommended();

        private static Scheduler GetInactiveScheduler()
        {
            var scheduler = Scheduler.GetRecommended();
            scheduler.IsActive = false;
            return scheduler;
        }
    }
}
