using CyneRix.Core.Services.Implementations;
using CyneRix.Core.Settings;
using CyneRix.Core.Settings.Models;
using CyneRix.Tests.Client;
using Xunit;

namespace CyneRix.Tests.Core;

public class FileLoggerTests
{
    [Fact]
    public void LinesGoToTheDayFileOfTheSettingsFolderWithLevelAndPrefix()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var settings = ZipBuilderTests.Fake.Of<ISettingsManager>(("GetTechnicalSettings",
            _ => new TechnicalSettings { LogFilesLocation = folder, MachineLogPrefix = LogPrefix.Prefix }));

        new FileLogger(settings).LogError("Install failed", new InvalidOperationException("disk full"));

        var text = File.ReadAllText(Path.Combine(folder, $"{DateTime.Now:yyyy-MM-dd}.log"));
        Assert.Contains($"[ERROR] {Environment.MachineName} Install failed", text);
        Assert.Contains("InvalidOperationException: disk full", text);
        Directory.Delete(folder, true);
    }
}
