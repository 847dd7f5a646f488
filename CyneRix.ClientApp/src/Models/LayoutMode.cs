/*
 * How the app lists are laid out; Compact uses the short progress text.
 */
namespace CyneRix.ClientApp.Models;

public enum LayoutMode
{
    List,
    Grid,
    Compact
}
