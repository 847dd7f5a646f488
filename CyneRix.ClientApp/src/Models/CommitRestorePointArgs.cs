/*
 * Closes the System Restore point opened before an install, under the same description.
 */
namespace CyneRix.ClientApp.Models;

public record CommitRestorePointArgs(string Description);
