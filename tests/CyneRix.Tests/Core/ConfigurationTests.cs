using System.ComponentModel;
using System.Text;
using CyneRix.Core.Extensions;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace CyneRix.Tests.Core;

public class ConfigurationTests
{
    private enum Channel
    {
        [Description("Preview builds")]
        Preview,
        Production
    }

    [Fact]
    public void SecretAndUpdaterUrlAreReadFromTheJsonConfig()
    {
        var json = "{\"Secret\":\"abc\",\"Updater\":{\"ConfigurationUrl\":\"http://localhost:5080/updater.json\"}}";
        var configuration = new ConfigurationBuilder().AddJsonStream(new MemoryStream(Encoding.UTF8.GetBytes(json))).Build();

        Assert.Equal("abc", configuration.GetSecret());
        Assert.Equal("http://localhost:5080/updater.json", configuration.GetUpdaterConfig().ConfigurationUrl);
    }

    [Fact]
    public void EnumDescriptionIsTheAttributeTextOrTheName()
    {
        Assert.Equal("Preview builds", Channel.Preview.GetEnumDescription());
        Assert.Equal("Production", Channel.Production.GetEnumDescription());
    }
}
