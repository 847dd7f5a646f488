/*
 * Shared string constants: display labels for app categories and for category and system-item
 * filters, a placeholder image URI, words for never-expiring and always-on values, and an empty
 * string. Being const, each value is compiled into the code that uses it, so changing one needs
 * every using assembly rebuilt.
 */
namespace CyneRix.ClientApp.Common;

public static class ApplicationConstants
{
    #region Category

    public const string MyApps = "My Apps";
    public const string LibraryApp = "App Library";
    public const string AllApps = "All Apps";
    public const string NonPortableApps = "Non-portable Apps";
    public const string PortableApps = "Portable Apps";
    public const string ArmApps = "ARM-based Apps";
    public const string InstalledApps = "Installed Apps";
    public const string CurrentlyEnabledApps = "Currently Enabled Apps";
    public const string CatalogApps = "Apps from App Library";
    public const string UserInstalledApps = "User-Installed Apps";

    public const string PortableAppsFolder = "PortableApps";

    #endregion

    /// <summary>
    /// This JPEG placeholder is a separate asset from the PNG placeholder that CacheableImage uses.
    /// </summary>
    public const string PlaceholderAppImage = "pack://application:,,,/Assets/Placeholders/installer-icon.jpg";
    public const string AllCategories = "All Categories";
    public const string Applications = "Applications";
    public const string ScheduledTasks = "Scheduled Tasks";
    public const string WindowsServices = "Windows Services";
    public const string Startup = "Startup";
    public const string ShowSystemItems = "Show System Items";
    public const string HideMicrosoftItems = "Hide Microsoft Items";

    public const string NeverExpiration = "Never";
    public const string AlwaysDuration = "Always";

    public const string Empty = "";
}
