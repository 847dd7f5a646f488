/*
 * Windows facts the client needs: whether apps use the light theme (the AppsUseLightTheme value
 * of the current user, light when it is missing), and where 7z.exe is for self-extracting
 * archives (beside the client, else in the 7-Zip program folders, else whatever PATH finds).
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace CyneRix.ClientApp.Helper;

public static class SystemHelper
{
    private const string PersonalizeKey = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";
    private const string SevenZipExe = "7z.exe";

    public static bool IsLightMode()
    {
        using var key = Registry.CurrentUser.OpenSubKey(PersonalizeKey);
        return key?.GetValue("AppsUseLightTheme") is not int value || value != 0;
    }

    public static string Get7zLibraryPath()
    {
        string[] candidates =
        [
            Path.Combine(AppContext.BaseDirectory, SevenZipExe),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "7-Zip", SevenZipExe),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "7-Zip", SevenZipExe)
        ];

        return candidates.FirstOrDefault(File.Exists) ?? SevenZipExe;
    }
}
