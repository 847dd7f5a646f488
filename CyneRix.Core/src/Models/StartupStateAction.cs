namespace CyneRix.Core.Models;

public enum StartupStateAction
{
    Enable,
    Disable,
    Remove
}
