using System.Reflection;

namespace CyneRix.Core.Extensions;

public static class AssemblyExtensions
{
    /// <summary>
    /// Opens the JSON configuration embedded in the assembly: the manifest resource whose name ends
    /// with "appsettings.json". Throws when the assembly embeds none.
    /// </summary>
    public static Stream GetConfigStream(this Assembly assembly)
    {
        var name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("appsettings.json", StringComparison.OrdinalIgnoreCase))
            ?? throw new InvalidOperationException($"{assembly.GetName().Name} embeds no appsettings.json.");
        return assembly.GetManifestResourceStream(name)!;
    }
}
