using CyneRix.Core.Settings;
using CyneRix.Core.Settings.Models;
using Newtonsoft.Json;
using Xunit;

namespace CyneRix.Tests.Core;

public class SettingsTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("h2-settings").FullName;

    private SettingsManager NewManager() =>
        new(Path.Combine(folder, "app-settings.json"), Path.Combine(folder, "user", "app-settings.json"));

    public void Dispose() => Directory.Delete(folder, true);

    private SettingsManager SaveLightTheme()
    {
        var manager = NewManager();
        manager.GetAppearanceSettings().Theme = "Light";
        manager.SetScheduler(new Scheduler { IsActive = true, Time = "08:00 AM", DayOfWeek = DayOfWeek.Friday });
        manager.Save();
        return manager;
    }

    [Fact]
    public void SavedSettingsComeBackInANewManager()
    {
        SaveLightTheme();

        var loaded = NewManager();
        loaded.LoadSettings();

        Assert.Equal("Light", loaded.GetAppearanceSettings().Theme);
        Assert.Equal(new Scheduler { IsActive = true, Time = "08:00 AM", DayOfWeek = DayOfWeek.Friday }, loaded.GetScheduler());
    }

    [Fact]
    public void BrokenFileIsRestoredFromTheBackup()
    {
        SaveLightTheme();
        File.WriteAllText(Path.Combine(folder, "app-settings.json"), "{ broken");

        var loaded = NewManager();
        Assert.ThrowsAny<JsonException>(loaded.LoadSettings);
        loaded.TryLoadFromBackup();

        Assert.Equal("Light", loaded.GetAppearanceSettings().Theme);
        var reloaded = NewManager();
        reloaded.LoadSettings();
        Assert.Equal("Light", reloaded.GetAppearanceSettings().Theme);
    }

    [Fact]
    public void ResetToDefaultRestoresTheDefaults()
    {
        var manager = SaveLightTheme();

        manager.ResetToDefault();

        Assert.Equal("Dark", manager.GetAppearanceSettings().Theme);
        Assert.False(manager.GetScheduler().IsActive);
    }

    [Fact]
    public void ExportedSettingsImportIntoAnotherManager()
    {
        var json = JsonConvert.SerializeObject(SaveLightTheme().ExportSettings());
        var settings = JsonConvert.DeserializeObject<SerializableSettings>(json);
        var target = new SettingsManager(Path.Combine(folder, "other.json"), Path.Combine(folder, "none.json"));

        Assert.True(SerializableSettings.IsValid(settings));
        target.ImportSettings(settings);

        Assert.Equal("Light", target.GetAppearanceSettings().Theme);
        Assert.Equal(DayOfWeek.Friday, target.GetScheduler().DayOfWeek);
        Assert.False(SerializableSettings.IsValid(JsonConvert.DeserializeObject<SerializableSettings>("{\"AppearanceSettings\":{}}")));
    }
}
