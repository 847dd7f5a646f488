/*
 * Asks for a System Restore point before an install: the app it is for and the description the
 * restore point gets.
 */
namespace CyneRix.ClientApp.Models;

public record CreateRestorePointArgs(string AppName, string Description);
