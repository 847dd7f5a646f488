using CyneRix.ClientApp.Extensions;
using Xunit;

namespace CyneRix.Tests.Client;

public class UninstallerCsvTests
{
    [Fact]
    public void ColumnsBecomeAHeaderAndOneQuotedLinePerApp()
    {
        var table = new Dictionary<string, List<string>>
        {
            ["DisplayName"] = ["7-Zip", "Tool \"Pro\", 2"],
            ["Version"] = ["23.01", null]
        };

        Assert.Equal(string.Join(Environment.NewLine, "DisplayName,Version", "7-Zip,23.01", "\"Tool \"\"Pro\"\", 2\","), table.ToCsv());
    }
}
