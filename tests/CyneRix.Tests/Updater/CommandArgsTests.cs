using System.Text.RegularExpressions;
using CyneRix.UpdaterApp.Services;
using Xunit;

namespace CyneRix.Tests.Updater;

public class CommandArgsTests
{
    [Fact]
    public void ArgumentsAsTheClientPassesThemAreReadWithoutQuotes()
    {
        // Built as the client's UpdateManager builds them and joined as its PortableUpdater joins them.
        var exe = @"C:\Program Files\RallaTix\CyneRix.ClientApp.exe";
        var startUpdater = true;
        Dictionary<string, string> args = new()
        {
            { "--exe", $"\"{exe}\"" },
            { "--url", $"\"http://localhost:5080/files/client.exe\"" },
            { "--version", $"\"5.4.6.0\"" },
            { "--theme", $"\"Light\"" },
            { "--start", $"\"{startUpdater}\"" },
            { "--ui", $"\"{startUpdater}\"" }
        };
        var line = string.Join(" ", args.Select(kvp => kvp.Key + "='" + kvp.Value + "'"));

        // Split as Windows splits a command line: spaces outside double quotes part arguments, the quotes go.
        var argv = Regex.Matches(line, "(?:\"[^\"]*\"|\\S)+").Select(m => m.Value.Replace("\"", "")).ToArray();

        Assert.Empty(CommandArgs.Parse(argv));
        Assert.Equal(exe, CommandArgs.Exe);
        Assert.Equal("http://localhost:5080/files/client.exe", CommandArgs.DownloadUrl);
        Assert.Equal("5.4.6.0", CommandArgs.Version);
        Assert.Equal("Light", CommandArgs.Theme);
        Assert.True(CommandArgs.Start);
        Assert.True(CommandArgs.UI);
    }

    [Fact]
    public void MissingRequiredOptionIsAnError()
    {
        var errors = CommandArgs.Parse(["--exe='C:\\App\\client.exe'", "--version='1.0'", "--start='True'", "--ui='True'"]);

        Assert.Contains(errors, e => e.Contains("'url'"));
    }

    [Fact]
    public void UnreadableSwitchValueAndHelpOrVersionAreErrorsNotExceptions()
    {
        var errors = CommandArgs.Parse(["--exe='C:\\App\\client.exe'", "--url='http://localhost/a.exe'", "--version='1.0'", "--start='yes'", "--ui='True'"]);

        Assert.Contains(errors, e => e.Contains("'start'"));
        Assert.NotEmpty(CommandArgs.Parse(["--help"]));
        Assert.NotEmpty(CommandArgs.Parse(["--version"]));
    }
}
