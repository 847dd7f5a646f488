/*
 * Registers the homeupdater:// URL protocol for the current user (HKCU\Software\Classes), so a
 * click on a Windows notification starts this executable with the URL as its argument. Written
 * at every start, which keeps the command pointing at the current executable.
 */
using System;
using Microsoft.Win32;

namespace CyneRix.ClientApp.Helper;

public static class ActivationHelper
{
    private const string Protocol = "homeupdater";

    public static void RegisterProtocol()
    {
        var executable = Environment.ProcessPath;
        using var protocolKey = Registry.CurrentUser.CreateSubKey($@"Software\Classes\{Protocol}");
        protocolKey.SetValue(string.Empty, $"URL:{Protocol} Protocol");
        protocolKey.SetValue("URL Protocol", string.Empty);

        using var iconKey = protocolKey.CreateSubKey("DefaultIcon");
        iconKey.SetValue(string.Empty, $"\"{executable}\",0");

        using var commandKey = protocolKey.CreateSubKey(@"shell\open\command");
        commandKey.SetValue(string.Empty, $"\"{executable}\" \"%1\"");
    }
}
