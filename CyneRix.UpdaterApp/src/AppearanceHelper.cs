/*
 * Registers the updater's Dark and Light theme dictionaries with the ControlzEx theme manager and
 * switches the running application to the one named by the caller. Each theme is created from a
 * pack URI inside this assembly and is stored in a name-keyed dictionary before the lookup
 * happens.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ControlzEx.Theming;
using MahApps.Metro.Theming;

namespace CyneRix.UpdaterApp
{
    public static class AppearanceHelper
    {
        static readonly Dictionary<string, Theme> themes = new Dictionary<string, Theme>();

        /// <summary>
        /// Each call adds both themes again, and Dictionary.Add throws on a key that is already
        /// present, so this runs once per process. An unknown name leaves the current theme
        /// unchanged, and a null name throws from TryGetValue.
        /// </summary>
        public static void ApplyTheme(string theme)
        {
            themes.Add("Dark", ThemeManager.Current.AddLibraryTheme(new LibraryTheme(
               new Uri("pack://application:,,,/CyneRix.UpdaterApp;component/Themes/Dark.xaml"),
               MahAppsLibraryThemeProvider.DefaultInstance)));

            themes.Add("Light", ThemeManager.Current.AddLibraryTheme(new LibraryTheme(
                new Uri("pack://application:,,,/CyneRix.UpdaterApp;component/Themes/Light.xaml"),
                MahAppsLibraryThemeProvider.DefaultInstance)));

            if (themes.TryGetValue(theme, out var selected))
            {
                ThemeManager.Current.ChangeTheme(Application.Current, selected);
            }
        }
    }
}
