/*
 * Stand-in for ControlzEx's ControlzEx.Theming.Theme (ControlzEx comes with the MahApps.Metro
 * package, which is not served here). A theme made of one library theme; ThemeManager merges its
 * resources into an application or an element.
 */
using System.Windows;

namespace ControlzEx.Theming
{
    public class Theme
    {
        public Theme(LibraryTheme libraryTheme)
        {
            Resources = libraryTheme.Resources;
        }

        public ResourceDictionary Resources { get; }
    }
}
