using CyneRix.Core.Services.Interfaces;

namespace CyneRix.Core.System;

/// <summary>
/// Removes the desktop shortcuts an installer adds: a snapshot of the shortcuts on the user's and
/// the common desktop is taken before the install, and afterwards every shortcut that was not in
/// it is deleted.
/// </summary>
public class Desktop(string appName, ILogger logger)
{
    public Shortcuts GetDesktopSnapshot() => Shortcuts.Of(GetShortcutFiles());

    public void RestoreDesktopSnapshot(Shortcuts snapshot)
    {
        if (snapshot.Files == null)
        {
            return;
        }

        foreach (var file in GetShortcutFiles().Where(file => !snapshot.Files.Contains(file)).ToList())
        {
            // A shortcut that can't be deleted must not turn a finished install into a failure.
            try
            {
                File.Delete(file);
                logger.LogInfo($"[{appName}]: Desktop shortcut '{file}' created by the installer has been removed.");
            }
            catch (Exception ex)
            {
                logger.LogWarning($"[{appName}]: Failed to remove desktop shortcut '{file}': {ex.Message}");
            }
        }
    }

    private static IEnumerable<string> GetShortcutFiles() =>
        new[] { Environment.SpecialFolder.DesktopDirectory, Environment.SpecialFolder.CommonDesktopDirectory }
            .Select(folder => Environment.GetFolderPath(folder))
            .Where(Directory.Exists)
            .SelectMany(folder => Directory.EnumerateFiles(folder, "*.lnk"));
}
