/*
 * Stand-in for ControlzEx's ControlzEx.Theming.LibraryThemeProvider (ControlzEx comes with the
 * MahApps.Metro package, which is not served here). Names the library a LibraryTheme belongs to;
 * this project only passes MahApps.Metro's instance along.
 */
namespace ControlzEx.Theming
{
    public abstract class LibraryThemeProvider
    {
    }
}
