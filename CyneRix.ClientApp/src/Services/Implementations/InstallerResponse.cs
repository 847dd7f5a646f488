/*
 * Defines one positional record that pairs an exit code with a message.
 */
using System.Windows;

namespace CyneRix.ClientApp.Services.Implementations;
/// <summary>
/// Positional parameters become init-only properties and a Deconstruct method.
/// </summary>
internal record InstallerResponse(int ExitCode, string Message);
