/*
 * Extracts an updater executable embedded in the application's resources into the temp folder,
 * then launches it with key='value' arguments and blocks until it exits. Only the dictionary-based
 * launch is supported; the plain-string entry point throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Services.Interfaces;

namespace CyneRix.ClientApp.Services.Implementations;

public class PortableUpdater : IUpdater
{
    /// <summary>
    /// WPF pack URI naming a resource compiled into the client assembly.
    /// </summary>
    private const string UpdaterResourceUri = "pack://application:,,,/CyneRix.ClientApp;component/Assets/Soft/Updater.exe";
    private readonly ILogger logger;

    public PortableUpdater(ILogger logger)
    {
        this.logger = logger;
    }

    public void RunUpdaterPortableApp(Dictionary<string, string> args)
    {
        // Save Updater.exe into %TEMP
        var tempPath = Path.Combine(Path.GetTempPath(), "Updater.exe");
        var resource = Application.GetResourceStream(new Uri(UpdaterResourceUri));
        using var stream = resource!.Stream;
        var bytes = new byte[stream.Length];
        stream.Read(bytes, 0, bytes.Length);
        File.WriteAllBytes(tempPath, bytes);

        // Each pair becomes key='value' and pairs are joined by spaces, e.g. {path: C:\App, mode:
        // x} gives path='C:\App' mode='x'.
        var arguments = string.Join(" ", args.Select(kvp => kvp.Key + "='" + kvp.Value + "'"));

        var process = Process.Start(GetProcessStartInfoForExe(tempPath, arguments));
        process?.BeginOutputReadLine();
        process?.BeginErrorReadLine();
        // WaitForExit keeps the caller blocked until the updater ends; if Process.Start returns
        // null, nothing is waited on.
        process?.WaitForExit();
    }

    private static ProcessStartInfo GetProcessStartInfoForExe(string fileName, string args)
    {
        var info = new ProcessStartInfo
                   {
                       FileName = $"\"{fileName}\"",
                       Arguments = args ?? string.Empty,
                       RedirectStandardOutput = true,
                       RedirectStandardError = true,
                       RedirectStandardInput = true,
                       Verb = "runas"
                   };

        return info;
    }

    public void RunUpdaterApp(string args)
    {
        throw new NotSupportedException("Not available for portable updater.");
    }
}
