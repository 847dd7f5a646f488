/*
 * Stand-in for MahApps.Metro's MahApps.Metro.Theming.MahAppsLibraryThemeProvider (the
 * MahApps.Metro package is not served here). The provider passed with every LibraryTheme.
 */
using ControlzEx.Theming;

namespace MahApps.Metro.Theming
{
    public class MahAppsLibraryThemeProvider : LibraryThemeProvider
    {
        public static readonly MahAppsLibraryThemeProvider DefaultInstance = new MahAppsLibraryThemeProvider();
    }
}
