using CyneRix.Core.Models;

namespace CyneRix.Core.Settings.Models;

/// <summary>
/// Look and window behaviour: theme, language, status label colors (names offered by the colors
/// binder), download progress style and the tray/minimize options.
/// </summary>
public class AppearanceSettings
{
    public string Theme { get; set; } = "Dark";

    public string Language { get; set; } = "English";

    public string OutdatedLabelColor { get; set; } = "Red";

    public string UpToDateLabelColor { get; set; } = "Green";

    public DownloadProgressStyle DownloadProgressStyle { get; set; } = DownloadProgressStyle.CircleWithDownloadSpeed;

    public bool IsGroupAppsLibrary { get; set; }

    public bool IsDesktopShortcut { get; set; }

    public bool IsRemoveDesktopShortcuts { get; set; }

    public bool IsMinimizedWhenUpdating { get; set; }

    public bool IsOnTrayWhenMinimized { get; set; }

    public bool IsOnTrayWhenClosed { get; set; }
}
