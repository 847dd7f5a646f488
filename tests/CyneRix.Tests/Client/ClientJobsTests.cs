using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Extensions;
using CyneRix.ClientApp.Services.Implementations;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Services.Interfaces;
using Xunit;
using Fake = CyneRix.Tests.Client.ZipBuilderTests.Fake;

namespace CyneRix.Tests.Client;

public class ClientJobsTests
{
    // J11: the terms are shown until accepting them writes Accepted and the terms version.
    [Fact]
    public void TermsCountAsAcceptedOnceConfirmed()
    {
        var store = new Dictionary<string, RegistryObject>();
        var registry = Fake.Of<IRegistryManager>(
            ("GetRegistryObject", args => store.GetValueOrDefault(((RegistryQuery)args[0]).Nodes.Single())),
            ("UpdateRegistry", args =>
            {
                var command = (RegistryUpdateCommand)args[0];
                var values = store.TryGetValue(command.Node, out var found) ? found : store[command.Node] = new RegistryObject();
                foreach (var property in command.Properties)
                {
                    values.Add(property.Key, property.Value?.ToString());
                }
                return null;
            }));

        Assert.False(registry.GetTosModel().IsAccepted);

        registry.SetTosAccepted();

        var tos = registry.GetTosModel();
        Assert.True(tos.IsAccepted);
        Assert.Equal("2.0", tos.Version);
    }

    // J14: a fresh install goes through, and one whose download failed still completes the batch.
    [Fact]
    public async Task BatchCompletesWhenOneDownloadFails()
    {
        var installed = new List<string>();
        var manager = Fake.Of<IInstallationManager>(
            ("GetInstallerAsync", args => Task.FromResult(((InstallCommandArgs)args[0]).AppName == "Broken" ? null : "/tmp/setup.exe")),
            ("InstallApplicationAsync", args =>
            {
                lock (installed) installed.Add(((InstallCommandArgs)args[0]).AppName);
                return Task.CompletedTask;
            }));
        var pipeline = new InstallerPipeline(manager, Fake.Of<ILogger>());
        var progress = new Progress<(InstallationStatus, ProgressArgs)>();

        var batch = pipeline.EnqueueAsync(
            new InstallCommandArgs(null) { AppName = "Broken", Progress = progress },
            new InstallCommandArgs(null) { AppName = "Good", Progress = progress });

        Assert.Same(batch, await Task.WhenAny(batch, Task.Delay(10000)));
        Assert.Equal(["Good"], installed);
    }

    // J23: "Open location" takes the program from a command line whose extension is in capitals.
    [Fact]
    public void StartupEntryFileStopsAtUpperCaseExtension()
    {
        var item = new StartupObjectViewModel(new CyneRix.Core.Models.StartupObject { File = @"C:\App\APP.EXE /tray" });

        Assert.Equal(@"C:\App\APP.EXE", item.FileWithoutArgs, ignoreCase: true);
    }
}
