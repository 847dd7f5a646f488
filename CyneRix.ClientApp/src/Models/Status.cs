/*
 * Version state of an installed app against the catalog. OutDated marks an app that needs an
 * update, Unknown one whose scan is turned off.
 */
namespace CyneRix.ClientApp.Models;

public enum Status
{
    UpToDate,
    OutDated,
    UpdateAvailable,
    Unknown,
    NotInstalled
}
