/*
 * What an installed app row is busy with. Idle comes first, so a new row starts idle.
 */
namespace CyneRix.ClientApp.Models;

public enum OperationStatus
{
    Idle,
    PendingOperation,
    Downloading,
    Updating
}
