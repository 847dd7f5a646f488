using System.IO.Compression;
using System.Reflection;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Implementations;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using CyneRix.Core.Settings.Models;
using Xunit;

namespace CyneRix.Tests.Client;

// The diagnostic zip (J41) from fakes of the Windows-only services. WithSystemInfo (WMI and the WPF
// App type), WithSettings and WithUpdaterConfigs (fixed Windows paths) are left out here.
public class ZipBuilderTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    private readonly List<string> errors = [];

    [Fact]
    public void ZipHoldsCatalogRegistryTasksAndLogFiles()
    {
        var registryObject = new RegistryObject();
        registryObject.Add("RegNode", @"SOFTWARE\RallaTix");
        registryObject.Add("Channel", "Preview");
        registryObject.Add("Skip_Zoom", "");
        File.WriteAllText(Path.Combine(folder, "client.log"), "started");
        File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a log");
        var builder = CreateBuilder(name => name == "RallaTix Home Updater - Update Apps"
            ? new ScheduledTaskInfo { IsEnabled = true, User = "SYSTEM", ActionInfo = "client.exe /silent" }
            : ScheduledTaskInfo.Empty(), registryObject);

        var zip = builder.Create(Path.Combine(folder, "diag.zip")).WithAppCatalogInfo().WithRegistryKeys().WithScheduledTasksInfo().WithLogs().Build();

        var entries = ReadEntries(zip);
        Assert.Equal(["app catalog info.txt", "client.log", "registry info.txt", "scheduled tasks.txt"], entries.Keys.Order().ToArray());
        Assert.Contains("Total outdated apps: 1", entries["app catalog info.txt"]);
        Assert.Contains("App Name: Zoom\nVersion: 1.0\nStatus: Scan disabled", entries["app catalog info.txt"].ReplaceLineEndings("\n"));
        // The key's own node and empty values are not repeated under it.
        Assert.Equal("Key: [SOFTWARE\\RallaTix]\n\nChannel = Preview", entries["registry info.txt"].ReplaceLineEndings("\n").Trim());
        Assert.Contains("Task: RallaTix Home Updater - Update Apps", entries["scheduled tasks.txt"]);
        Assert.DoesNotContain("Check Apps", entries["scheduled tasks.txt"]);
        Assert.Empty(errors);
    }

    [Fact]
    public void NoTasksFileWhenNoTaskExists()
    {
        var zip = CreateBuilder(_ => ScheduledTaskInfo.Empty(), new RegistryObject()).Create(Path.Combine(folder, "diag.zip")).WithScheduledTasksInfo().Build();

        Assert.Empty(ReadEntries(zip));
    }

    [Fact]
    public void BuilderStepsBeforeCreateThrow()
    {
        Assert.Throws<InvalidOperationException>(() => CreateBuilder(_ => ScheduledTaskInfo.Empty(), new RegistryObject()).WithLogs());
    }

    public void Dispose() => Directory.Delete(folder, true);

    private ZipBuilder CreateBuilder(Func<string, ScheduledTaskInfo> taskInfo, RegistryObject registryObject) => new(
        Fake.Of<IApplicationManager>(("GetAppsCatalogInfo", _ => new AppsCatalogInfo("42", "2024-05-01", [
            new AppInfo("7-Zip", "23.01", Status.UpToDate), new AppInfo("VLC", "3.0", Status.OutDated), new AppInfo("Zoom", "", Status.Unknown)]))),
        Fake.Of<IRegistryManager>(("GetRegistryObjects", _ => new List<RegistryObject> { registryObject })),
        Fake.Of<ISettingsManager>(("GetTechnicalSettings", _ => new TechnicalSettings { LogFilesLocation = folder })),
        Fake.Of<ISystemTaskScheduler>(("GetScheduledTaskInfo", args => taskInfo((string)args[0]))),
        Fake.Of<ILogger>(("LogDebug", _ => null), ("LogError", args => { errors.Add((string)args[0]); return null; })));

    private static Dictionary<string, string> ReadEntries(string zipPath)
    {
        using var archive = ZipFile.OpenRead(zipPath);
        return archive.Entries.ToDictionary(e => e.FullName, e => new StreamReader(e.Open()).ReadToEnd());
    }

    // Implements an interface with the given handlers by method name; any other call fails the test.
    public class Fake : DispatchProxy
    {
        private Dictionary<string, Func<object[], object>> handlers = [];

        public static T Of<T>(params (string Method, Func<object[], object> Handler)[] handlers) where T : class
        {
            var fake = DispatchProxy.Create<T, Fake>();
            ((Fake)(object)fake).handlers = handlers.ToDictionary(h => h.Method, h => h.Handler);
            return fake;
        }

        protected override object Invoke(MethodInfo method, object[] args) =>
            handlers.TryGetValue(method.Name, out var handler) ? handler(args) : throw new NotSupportedException(method.Name);
    }
}
