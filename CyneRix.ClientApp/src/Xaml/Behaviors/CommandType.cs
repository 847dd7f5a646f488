/*
 * Enumerates command kinds; values run from zero in declaration order.
 */
namespace CyneRix.ClientApp.Xaml.Behaviors
{
    public enum CommandType
    {
        Install,
        Update,
        Uninstall,
        SilentInstall,
        AutoScan,
        AutoUpdate
    }
}
