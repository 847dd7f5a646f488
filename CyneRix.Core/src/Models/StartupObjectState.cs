namespace CyneRix.Core.Models;

public enum StartupObjectState
{
    Enabled,
    Disabled
}
