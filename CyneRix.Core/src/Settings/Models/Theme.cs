namespace CyneRix.Core.Settings.Models;

/// <summary>
/// Theme names the settings screen offers; "System" follows the Windows light/dark mode.
/// </summary>
public static class Theme
{
    public static IEnumerable<string> SupportedThemes { get; } = ["Dark", "Light", "System"];
}
