/*
 * Carries the updater's two flags as one positional record.
 */
namespace CyneRix.ClientApp.Services.Interfaces
{
    /// <summary>
    /// Instances compare equal when both flags match; copy with "with".
    /// </summary>
    public record UpdaterArgs(bool UiMode, bool LaunchAfterUpdate);
}
