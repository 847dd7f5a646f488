using CyneRix.Core.Services.Implementations;
using CyneRix.Core.Settings;
using CyneRix.Core.Settings.Models;
using CyneRix.Tests.Client;
using Xunit;

namespace CyneRix.Tests.Core;

public class FileLoggerTests
{
    [Fact]
    public void LinesGoToTheDayFileOfTheSettingsFolderWithLevelAndPrefixChosenAfterTheLoggerWasMade()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var technical = new TechnicalSettings { LogFilesLocation = Path.Combine(folder, "old") };
        var settings = ZipBuilderTests.Fake.Of<ISettingsManager>(("GetTechnicalSettings", _ => technical));
        var logger = new FileLogger(settings);

        technical = new TechnicalSettings { LogFilesLocation = folder, MachineLogPrefix = LogPrefix.Prefix };
        logger.LogError("Install failed", new InvalidOperationException("disk full"));

        var text = File.ReadAllText(Path.Combine(folder, $"{DateTime.Now:yyyy-MM-dd}.log"));
        Assert.Contains($"[ERROR] {Environment.MachineName} Install failed", text);
        Assert.Contains("InvalidOperationException: disk full", text);
        Directory.Delete(folder, true);
    }
}
