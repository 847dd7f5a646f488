/*
 * Stand-in for ControlzEx's ControlzEx.Theming.ThemeManager (ControlzEx comes with the
 * MahApps.Metro package, which is not served here). Keeps the added themes and switches the theme
 * of an application or an element by swapping the theme dictionary in its merged dictionaries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ControlzEx.Theming
{
    public class ThemeManager
    {
        private readonly List<Theme> themes = new List<Theme>();

        public static ThemeManager Current { get; } = new ThemeManager();

        public Theme AddLibraryTheme(LibraryTheme libraryTheme)
        {
            var theme = new Theme(libraryTheme);
            themes.Add(theme);
            return theme;
        }

        public Theme ChangeTheme(Application app, Theme newTheme)
        {
            return ChangeTheme(app.Resources, newTheme);
        }

        public Theme ChangeTheme(FrameworkElement frameworkElement, Theme newTheme)
        {
            return ChangeTheme(frameworkElement.Resources, newTheme);
        }

        private Theme ChangeTheme(ResourceDictionary resources, Theme newTheme)
        {
            var merged = resources.MergedDictionaries;
            foreach (var old in merged.Where(d => themes.Any(t => t.Resources == d)).ToList())
            {
                merged.Remove(old);
            }

            merged.Add(newTheme.Resources);
            return newTheme;
        }
    }
}
