/*
 * Switches the interface language by mapping a language name from the appearance settings to a
 * culture. That culture is set on the shared TranslationSource, and LocalizationChanged is then
 * published through Prism's event aggregator. Initialize registers the resource managers of every
 * view's resources with TranslationSource and then applies the stored language, so it must run
 * before lookups for those keys are relied on. Later calls to ApplyLocalization switch the
 * language at runtime.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using CyneRix.ClientApp.Resources.ApplicationsView;
using CyneRix.ClientApp.Resources.Common;
using CyneRix.ClientApp.Resources.DialogViews;
using CyneRix.ClientApp.Resources.ErrorViews;
using CyneRix.ClientApp.Resources.StartupView;
using CyneRix.Core.Settings;
using Prism.Events;

namespace CyneRix.ClientApp.Localization
{
    public class LocalizationService : ILocalizationService
    {
        private readonly ISettingsManager settingsManager;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Keys are the language names as stored in the settings and are matched case-sensitively
        /// by the default comparer; values are the culture names passed to CultureInfo.
        /// </summary>
        private readonly Dictionary<string, string> codes;

        public LocalizationService(
            ISettingsManager settingsManager,
            IEventAggregator eventAggregator)
        {
            this.settingsManager = settingsManager;
            this.eventAggregator = eventAggregator;
            this.codes = new Dictionary<string, string>
            {
                { "English", "en-US" },
                { "German", "de-DE" },
                { "French", "fr-FR" },
                { "Dutch", "nl-NL" },
                { "Italian", "it-IT" },
                { "Spanish", "es-ES" },
                { "Portuguese (Brazil)", "pt-BR" },
                { "Portuguese", "pt-PT" }
            };
        }

        public void Initialize()
        {
            RegisterManagers();

            var settings = this.settingsManager.GetAppearanceSettings();
            // Missing settings or a null Language both fall back to English, which maps to en-US.
            string key = settings?.Language ?? "English";

            this.ApplyLocalization(key);
        }

        public void ApplyLocalization(string key)
        {
            // An unknown name such as "english" or "Swedish" returns early, leaving the current
            // culture in place and publishing no event.
            if (!codes.TryGetValue(key, out string? value))
            {
                return;
            }

            var culture = new CultureInfo(value);
            TranslationSource.Instance.CurrentCulture = culture;

            // Inform all listeners about this change
            this.eventAggregator.GetEvent<LocalizationChanged>().Publish(new ());
        }

        private static void RegisterManagers()
        {
            TranslationSource.Instance.AddResourceManager(Resources.Common.Common.ResourceManager);
            TranslationSource.Instance.AddResourceManager(ApplicationsView.ResourceManager);
            TranslationSource.Instance.AddResourceManager(Dialogs.ResourceManager);
            TranslationSource.Instance.AddResourceManager(Startup.ResourceManager);
            TranslationSource.Instance.AddResourceManager(Errors.ResourceManager);
            TranslationSource.Instance.AddResourceManager(Resources.AboutView.About.ResourceManager);
            TranslationSource.Instance.AddResourceManager(Resources.SettingsView.Settings.ResourceManager);
            TranslationSource.Instance.AddResourceManager(Resources.UninstallerView.Uninstaller.ResourceManager);
            TranslationSource.Instance.AddResourceManager(Resources.SchedulerView.Scheduler.ResourceManager);         
        }

        /// <summary>
        /// Reads TranslationSource's indexer with the key exactly as given; ResExtension bindings
        /// use the same indexer with keys of the form BaseName.StringName.
        /// </summary>
        public string GetLocalized(string key)
        {
            return TranslationSource.Instance[key];
        }
    }
}
