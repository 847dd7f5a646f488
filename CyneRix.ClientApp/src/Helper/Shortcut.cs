/*
 * Writes a Windows shell link (.lnk) through the WScript.Shell COM object; an existing file at
 * the path is overwritten. Arguments and description are optional.
 */
using System;
using System.Runtime.InteropServices;

namespace CyneRix.ClientApp.Helper;

public static class Shortcut
{
    public static void Create(string shortcutPath, string targetPath, string arguments, string workingDirectory,
                              string description, string iconLocation)
    {
        var shellType = Type.GetTypeFromProgID("WScript.Shell")
                        ?? throw new InvalidOperationException("WScript.Shell is not available.");
        dynamic shell = Activator.CreateInstance(shellType)!;
        try
        {
            dynamic link = shell.CreateShortcut(shortcutPath);
            try
            {
                link.TargetPath = targetPath;
                link.WorkingDirectory = workingDirectory;
                link.IconLocation = iconLocation;
                if (arguments != null)
                {
                    link.Arguments = arguments;
                }

                if (description != null)
                {
                    link.Description = description;
                }

                link.Save();
            }
            finally
            {
                Marshal.FinalReleaseComObject(link);
            }
        }
        finally
        {
            Marshal.FinalReleaseComObject(shell);
        }
    }
}
