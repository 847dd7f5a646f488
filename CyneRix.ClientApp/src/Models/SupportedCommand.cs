/*
 * One command-line switch of the client and the help line shown for it.
 */
namespace CyneRix.ClientApp.Models;

public record SupportedCommand(string Switch, string Hint);
