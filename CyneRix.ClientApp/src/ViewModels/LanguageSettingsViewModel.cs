/*
 * Holds the chosen default language for a settings view and keeps it in step with the stored
 * localization settings: OnLoad reads the stored value into the backing field, and each later
 * assignment to DefaultLanguage writes it back through SettingsManager.
 */
using CyneRix.ClientApp.Models;
using CyneRix.Core.Settings;
using System.Collections.Generic;

namespace CyneRix.ClientApp.ViewModels;

public class LanguageSettingsViewModel : BaseViewModel
	{
		#region Fields

		private string defaultLanguage;

	#endregion

	#region Properties

	public string DefaultLanguage
	{
		get => defaultLanguage;
		set => SetProperty(ref defaultLanguage, value, () => 
		{
			// Null, empty or whitespace-only values are not written to the stored settings.
			if (string.IsNullOrWhiteSpace(value) ) return;
				SettingsManager.SetLocalizationSettings(new Core.Settings.Models.LocalizationSettings()
				{
					DefaultLanguage = value
				});
			});
		}
		/// <summary>
		/// Builds a new list on every read, so callers never share one instance.
		/// </summary>
		public List<string> Languages => new List<string>() { "English", "Dutch", "French", "German", "Japanese", "Spanish" };

	#endregion

	#region Methods

	protected override void OnLoad()
		{
			var localizationSettings = SettingsManager.GetLocalizationSettings();
			// Assigns the field rather than the property, so loading does not write the same value
			// straight back; the following notification refreshes the bindings.
			defaultLanguage = localizationSettings.DefaultLanguage;
			RaisePropertyChanged(nameof(DefaultLanguage));
		}
	#endregion
}
