/*
 * Starts the external updater: updater.exe next to the client exe, which reads updater.ini and
 * updates the client (no arguments from About's "check for updates", "/silentall -nofreqcheck"
 * in the background). The portable updater path is handed on to PortableUpdater.
 */
using System.Diagnostics;
using System.IO;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Services.Interfaces;

namespace CyneRix.ClientApp.Services.Implementations;

public class Updater : IUpdater
{
    private const string UpdaterExe = "updater.exe";

    private readonly PortableUpdater portableUpdater;
    private readonly ILogger logger;

    public Updater(PortableUpdater portableUpdater, ILogger logger)
    {
        this.portableUpdater = portableUpdater;
        this.logger = logger;
    }

    public void RunUpdaterApp(string args)
    {
        var folder = Path.GetDirectoryName(Environment.ProcessPath)!;
        var updaterPath = Path.Combine(folder, UpdaterExe);
        logger.LogInfo($"Starting '{updaterPath}' with arguments '{args}'.");
        Process.Start(new ProcessStartInfo
        {
            FileName = updaterPath,
            Arguments = args ?? string.Empty,
            WorkingDirectory = folder,
            UseShellExecute = true
        });
    }

    public void RunUpdaterPortableApp(Dictionary<string, string> args)
        => portableUpdater.RunUpdaterPortableApp(args);
}
