/*
 * The client's command-line switches, matched case-insensitively against the arguments the
 * process was started with. The scheduled tasks start the client with /silent (silent apps
 * update), /auto (visible apps update), /update (self-update) and /checkapps
 * (hourly check for outdated apps); the startup task passes /minimized.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyneRix.ClientApp.Models;

public static class CommandArgs
{
    private static readonly SupportedCommand Silent = new("/silent", "/silent - updates the outdated apps silently in the background and exits (scheduled task).");
    private static readonly SupportedCommand Auto = new("/auto", "/auto - opens the window to update the outdated apps (scheduled task).");
    private static readonly SupportedCommand Update = new("/update", "/update - checks for a new version of this program and installs it (scheduled task).");
    private static readonly SupportedCommand CheckApps = new("/checkapps", "/checkapps - checks the apps and notifies when some are outdated (scheduled task).");
    private static readonly SupportedCommand Minimized = new("/minimized", "/minimized - starts with the window minimized.");

    private static readonly string[] Args = Environment.GetCommandLineArgs().Skip(1).ToArray();

    public static IEnumerable<SupportedCommand> GetSupportedCommands() => [Silent, Auto, Update, CheckApps, Minimized];

    public static bool IsSilent() => Has(Silent);

    public static bool IsAuto() => Has(Auto);

    public static bool IsUpdate() => Has(Update);

    public static bool IsCheckApps() => Has(CheckApps);

    public static bool IsMinimized() => Has(Minimized);

    private static bool Has(SupportedCommand command) =>
        Args.Any(a => string.Equals(a, command.Switch, StringComparison.OrdinalIgnoreCase));
}
