/*
 * Deletes the installer files (and the folders they were unpacked to) once an install is over. It is
 * registered as a singleton: a file that cannot be deleted yet (still held by the installer process)
 * is remembered and tried again with the next registration.
 */
using System.Collections.Concurrent;
using System.IO;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Services.Interfaces;

namespace CyneRix.ClientApp.Services.Implementations;

public class InstallersCleaner : IInstallersCleaner
{
    private readonly ConcurrentDictionary<string, string> pendingFiles = new(StringComparer.OrdinalIgnoreCase);
    private readonly ILogger logger;

    public InstallersCleaner(ILogger logger)
    {
        this.logger = logger;
    }

    public void RegisterForCleanup(string appName, params string[] files)
    {
        foreach (var file in files.Where(f => !string.IsNullOrEmpty(f)))
        {
            pendingFiles[file] = appName;
        }

        foreach (var (path, owner) in pendingFiles.ToArray())
        {
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
                else
                {
                    File.Delete(path);
                }

                pendingFiles.TryRemove(path, out _);
                logger.LogDebug($"[{owner}]: Removed installer file '{path}'.");
            }
            catch (Exception ex)
            {
                logger.LogWarning($"[{owner}]: Unable to remove installer file '{path}' yet: {ex.Message}");
            }
        }
    }
}
