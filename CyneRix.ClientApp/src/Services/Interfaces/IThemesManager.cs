/*
 * Declares theme management for WPF elements, with an event for system theme selection.
 */
using System;
using System.Windows;

namespace CyneRix.ClientApp.Services.Interfaces
{
    public interface IThemesManager
    {
        /// <summary>
        /// Callers who omit the argument pass "Dark" as the default theme.
        /// </summary>
        void InitializeThemes(string defaultTheme = "Dark");
        void ApplyTheme(string themeName);
        void ApplySystemTheme(FrameworkElement element);
        string GetActiveTheme();

        event EventHandler<EventArgs> OnSystemThemeSelected;
    }
}
