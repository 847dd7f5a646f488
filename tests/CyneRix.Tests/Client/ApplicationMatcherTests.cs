using CyneRix.ClientApp.Helper;
using CyneRix.ClientApp.Models;
using CyneRix.Core.Models;
using Xunit;

namespace CyneRix.Tests.Client;

public class ApplicationMatcherTests
{
    private const string UninstallNode = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
    private const string PortableNode = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\RallaTixPortableApps";

    private static RegistryObject Entry(string node, string name, string publisher)
    {
        var entry = new RegistryObject();
        entry.Add("DisplayName", name);
        entry.Add("Publisher", publisher);
        entry.Add("RegNode", node);
        return entry;
    }

    [Fact]
    public void CatalogAppMatchesItsRegistryEntryByNameAndPublisher()
    {
        var gitHub = Entry(UninstallNode, "GitHub Desktop", "GitHub, Inc.");
        var git = Entry(UninstallNode, "Git version 2.43.0", "The Git Development Community");
        var app = new ApplicationDto { Name = "Git", Vendor = "The Git Development Community", Type = ApplicationType.Installer };

        Assert.Same(git, ApplicationMatcher.IsMatch(app, gitHub, git));
    }

    [Fact]
    public void OtherPublisherOrOtherKindOfInstallIsNoMatch()
    {
        var installed = Entry(UninstallNode, "7-Zip 23.01 (x64)", "Igor Pavlov");
        var portable = Entry(PortableNode, "7-Zip", "Igor Pavlov");

        Assert.Null(ApplicationMatcher.IsMatch(new ApplicationDto { Name = "7-Zip", Vendor = "Someone Else", Type = ApplicationType.Installer }, installed));
        Assert.Same(portable, ApplicationMatcher.IsMatch(new ApplicationDto { Name = "7-Zip", Vendor = "Igor Pavlov", Type = ApplicationType.Portable }, installed, portable));
    }
}
