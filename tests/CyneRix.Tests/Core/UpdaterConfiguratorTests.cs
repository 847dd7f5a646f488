using CyneRix.Core.Services.Implementations;
using Xunit;

namespace CyneRix.Tests.Core;

public class UpdaterConfiguratorTests
{
    [Fact]
    public void ReplacedUrlIsWrittenBackWithEverySectionKept()
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
        File.WriteAllLines(path, ["[General]", "URL=https://old.example/Production.txt", "Silent=1", "[Proxy]", "Host=proxy=local"]);
        var configurator = new UpdaterConfigurator();

        var config = configurator.ReadUpdaterConfiguration(path);
        config.ReplaceValue("URL", "https://new.example/Preview.txt");
        configurator.SetUpdaterConfiguration(path, config);

        Assert.Equal(["[General]", "URL=https://new.example/Preview.txt", "Silent=1", "[Proxy]", "Host=proxy=local"], File.ReadAllLines(path));
        Assert.Equal("https://new.example/Preview.txt", configurator.ReadUpdaterConfiguration(path).GetValue("URL"));
        File.Delete(path);
    }

    [Fact]
    public void ReadingAMissingFileThrows()
    {
        Assert.Throws<InvalidOperationException>(() => new UpdaterConfigurator().ReadUpdaterConfiguration("/no/such/updater.ini"));
    }
}
