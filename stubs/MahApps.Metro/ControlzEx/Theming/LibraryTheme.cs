/*
 * Stand-in for ControlzEx's ControlzEx.Theming.LibraryTheme (ControlzEx comes with the
 * MahApps.Metro package, which is not served here). Loads the resource dictionary of one theme
 * from its pack URI.
 */
using System;
using System.Windows;

namespace ControlzEx.Theming
{
    public class LibraryTheme
    {
        public LibraryTheme(Uri resourceAddress, LibraryThemeProvider libraryThemeProvider)
        {
            Resources = new ResourceDictionary { Source = resourceAddress };
        }

        public ResourceDictionary Resources { get; }
    }
}
