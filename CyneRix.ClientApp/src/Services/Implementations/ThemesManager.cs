/*
 * Keeps a name-to-theme map of Dark and Light library themes, filled on first use, and switches
 * the application between them through the ControlzEx theme manager. Choosing "System" resolves to
 * Light or Dark from the OS setting and subscribes to preference changes, so later OS switches
 * re-apply the theme and raise OnSystemThemeSelected; any other name drops that subscription.
 */
using ControlzEx.Theming;
using CyneRix.ClientApp.Helper;
using CyneRix.ClientApp.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;

namespace CyneRix.ClientApp.Services.Implementations
{
	public class ThemesManager : IThemesManager
	{
		private readonly Dictionary<string, Theme> themes = new();
		/// <summary>
		/// Holds the resolved name, so after choosing "System" it reads "Light" or "Dark", never
		/// "System".
		/// </summary>
		private string? activeTheme;

		public event EventHandler<EventArgs>? OnSystemThemeSelected;

		public void InitializeThemes(string defaultTheme)
		{
			EnsureThemeDictionariesInitialized();
			ApplyTheme(defaultTheme);
		}

		public void ApplyTheme(string themeName)
		{
			EnsureThemeDictionariesInitialized();

			if (string.Equals(themeName, "System", StringComparison.OrdinalIgnoreCase))
			{
				// Removing first keeps repeated "System" selections from attaching the handler
				// twice.
				Microsoft.Win32.SystemEvents.UserPreferenceChanged -= OnUserPreferencesChanged;
				Microsoft.Win32.SystemEvents.UserPreferenceChanged += OnUserPreferencesChanged;
				themeName = SystemHelper.IsLightMode() ? "Light" : "Dark";
			}
			else
			{
				Microsoft.Win32.SystemEvents.UserPreferenceChanged -= OnUserPreferencesChanged;
			}

			InternalApplyTheme(themeName);
		}

		public string? GetActiveTheme()
		{
			return activeTheme;
		}

		private void InternalApplyTheme(string themeName)
		{
			// The dictionary compares keys case-sensitively, so an unknown or differently cased
			// name leaves the current theme and activeTheme unchanged.
			if (themes.TryGetValue(themeName, out var theme))
			{
				ThemeManager.Current.ChangeTheme(Application.Current, theme);
				activeTheme = themeName;
			}
		}

		private void OnUserPreferencesChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e)
		{
			var theme = SystemHelper.IsLightMode() ? "Light" : "Dark";
			// Other preference categories are ignored, and an unchanged Light/Dark result skips
			// both re-applying and the event.
			if (e.Category == Microsoft.Win32.UserPreferenceCategory.General && !string.Equals(activeTheme, theme, StringComparison.OrdinalIgnoreCase))
			{
				InternalApplyTheme(theme);

				OnSystemThemeSelected?.Invoke(this, EventArgs.Empty);
			}
		}

		public void ApplySystemTheme(FrameworkElement element)
		{
			EnsureThemeDictionariesInitialized();

			var theme = SystemHelper.IsLightMode() ? "Light" : "Dark";
			if (themes.TryGetValue(theme, out var systemTheme))
			{
				// Themes only this element; activeTheme and the application theme stay as they
				// were.
				ThemeManager.Current.ChangeTheme(element, systemTheme);
			}
		}

		private void EnsureThemeDictionariesInitialized()
		{
			// The non-empty check registers the library themes once per instance.
			if (themes.Count > 0) return;

			themes.Add("Dark", ThemeManager.Current.AddLibraryTheme(
				new LibraryTheme(
					new Uri("pack://application:,,,/CyneRix.Controls;component/Themes/Theme.Dark.Brushes.xaml"),
					MahApps.Metro.Theming.MahAppsLibraryThemeProvider.DefaultInstance))!);

			themes.Add("Light", ThemeManager.Current.AddLibraryTheme(
				new LibraryTheme(
					new Uri("pack://application:,,,/CyneRix.Controls;component/Themes/Theme.Light.Brushes.xaml"),
					MahApps.Metro.Theming.MahAppsLibraryThemeProvider.DefaultInstance))!);
		}
	}
}
