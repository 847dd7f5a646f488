/*
 * Stages an install or update passes through. NotInstalled comes first because the library view
 * starts an install only for a row whose status is still the default value.
 */
namespace CyneRix.ClientApp.Models;

public enum InstallationStatus
{
    NotInstalled,
    Installed,
    Failed,
    Cancelled,
    Pending,
    Downloading,
    Downloaded,
    Extracting,
    Installing,
    Unknown
}
