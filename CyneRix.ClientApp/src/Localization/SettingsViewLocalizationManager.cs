/*
 * Exposes the settings view's text as read-only instance properties, each reading the identically
 * named entry of the Settings resource class. The getters are expression-bodied, so every access
 * goes back to the resource class and nothing is stored in this object. The properties are grouped
 * in the order of the view's sections: technical options, appearance, download locations and
 * templates. Confirmation and result messages follow the sections. Adding a string means adding a
 * resource entry and a forwarding property with the same name.
 */
using CyneRix.ClientApp.Resources.SettingsView;

namespace CyneRix.ClientApp.Localization
{
    public class SettingsViewLocalizationManager : BaseLocalizationManager
    {
        /// <summary>
        /// Technical options: a section header, followed by label-only entries for update, install,
        /// restore-point, beta-channel and logging choices. None of these has a tooltip.
        /// </summary>
        public string SettingsView_TechnicalOptions_Header => Settings.SettingsView_TechnicalOptions_Header;
        public string SettingsView_TechnicalOptions_AutonUpdateOnOpen_Label => Settings.SettingsView_TechnicalOptions_AutonUpdateOnOpen_Label;
        public string SettingsView_TechnicalOptions_CloseAppsBeforeUpdate_Label => Settings.SettingsView_TechnicalOptions_CloseAppsBeforeUpdate_Label;
        public string SettingsView_TechnicalOptions_SilentInstall_Label => Settings.SettingsView_TechnicalOptions_SilentInstall_Label;
        public string SettingsView_TechnicalOptions_RestorePoint_Label => Settings.SettingsView_TechnicalOptions_RestorePoint_Label;
        public string SettingsView_TechnicalOptions_BetaChannel_Label => Settings.SettingsView_TechnicalOptions_BetaChannel_Label; 
        public string SettingsView_TechnicalOptions_MachineToLogs_Label => Settings.SettingsView_TechnicalOptions_MachineToLogs_Label; 

        /// <summary>
        /// Appearance options: Theme is the only entry in this group with a tooltip as well as a
        /// label.
        /// </summary>
        public string SettingsView_AppearanceOptions_Header => Settings.SettingsView_AppearanceOptions_Header;
        public string SettingsView_AppearanceOptions_MinimizeOnUpdate_Label => Settings.SettingsView_AppearanceOptions_MinimizeOnUpdate_Label;
        public string SettingsView_AppearanceOptions_TrayWhenMinimized_Label => Settings.SettingsView_AppearanceOptions_TrayWhenMinimized_Label;
        public string SettingsView_AppearanceOptions_TrayWhenClosed_Label => Settings.SettingsView_AppearanceOptions_TrayWhenClosed_Label;
        public string SettingsView_AppearanceOptions_RemoveDesktopShortcuts_Label => Settings.SettingsView_AppearanceOptions_RemoveDesktopShortcuts_Label;
        public string SettingsView_AppearanceOptions_GroupAppsLibrary_Label => Settings.SettingsView_AppearanceOptions_GroupAppsLibrary_Label;
        public string SettingsView_AppearanceOptions_Theme_Label => Settings.SettingsView_AppearanceOptions_Theme_Label;
        public string SettingsView_AppearanceOptions_Theme_Tooltip => Settings.SettingsView_AppearanceOptions_Theme_Tooltip;

        /// <summary>
        /// Download options: the download, portables and logs location entries each have a label
        /// and a tooltip. KeepInstallers and UncompressPortables are labels only.
        /// </summary>
        public string SettingsView_DownloadOptions_Header => Settings.SettingsView_DownloadOptions_Header;
        public string SettingsView_DownloadOptions_DownloadLocation_Label => Settings.SettingsView_DownloadOptions_DownloadLocation_Label;
        public string SettingsView_DownloadOptions_DownloadLocation_Tooltip => Settings.SettingsView_DownloadOptions_DownloadLocation_Tooltip;
        public string SettingsView_DownloadOptions_PortablesLocation_Label => Settings.SettingsView_DownloadOptions_PortablesLocation_Label;
        public string SettingsView_DownloadOptions_PortablesLocation_Tooltip => Settings.SettingsView_DownloadOptions_PortablesLocation_Tooltip;
        public string SettingsView_DownloadOptions_LogsLocation_Label => Settings.SettingsView_DownloadOptions_LogsLocation_Label;
        public string SettingsView_DownloadOptions_LogsLocation_Tooltip => Settings.SettingsView_DownloadOptions_LogsLocation_Tooltip;
        public string SettingsView_DownloadOptions_KeepInstallers_Label => Settings.SettingsView_DownloadOptions_KeepInstallers_Label;
        public string SettingsView_DownloadOptions_UncompressPortables_Label => Settings.SettingsView_DownloadOptions_UncompressPortables_Label;


        /// <summary>
        /// Templates: export and import of the app list and of settings, and the reset action, each
        /// have a descriptive label and a separate button caption. This lets the explanatory text
        /// and the short button text differ.
        /// </summary>
        public string SettingsView_Templates_Header => Settings.SettingsView_Templates_Header;
        public string SettingsView_Templates_ExportAppList_Label => Settings.SettingsView_Templates_ExportAppList_Label;
        public string SettingsView_Templates_ExportAppList_Button => Settings.SettingsView_Templates_ExportAppList_Button;
        public string SettingsView_Templates_ImportAppList_Label => Settings.SettingsView_Templates_ImportAppList_Label;
        public string SettingsView_Templates_ImportAppList_Button => Settings.SettingsView_Templates_ImportAppList_Button;
        public string SettingsView_Templates_ExportSettings_Label => Settings.SettingsView_Templates_ExportSettings_Label;
        public string SettingsView_Templates_ExportSettings_Button => Settings.SettingsView_Templates_ExportSettings_Button;
        public string SettingsView_Templates_ImportSettings_Label => Settings.SettingsView_Templates_ImportSettings_Label;
        public string SettingsView_Templates_ImportSettings_Button => Settings.SettingsView_Templates_ImportSettings_Button;
        public string SettingsView_Templates_ResetSettings_Label => Settings.SettingsView_Templates_ResetSettings_Label;
        public string SettingsView_Templates_ResetSettings_Button => Settings.SettingsView_Templates_ResetSettings_Button;
        /// <summary>
        /// Dialog texts for removing a template, confirming a reset, and reporting completed export
        /// and import. The reset confirmation is a plain Message entry, while the other three are
        /// MessageFormat entries.
        /// </summary>
        public string SettingsView_RemoveTemplateConfirmation_MessageFormat => Settings.SettingsView_RemoveTemplateConfirmation_MessageFormat;
        public string SettingsView_ResetSettingsConfirmation_Message => Settings.SettingsView_ResetSettingsConfirmation_Message;
        public string SettingsView_SettingsExported_MessageFormat => Settings.SettingsView_SettingsExported_MessageFormat;
        public string SettingsView_SettingsImported_MessageFormat => Settings.SettingsView_SettingsImported_MessageFormat;


        /// <summary>
        /// Adds nothing beyond the base constructor. Every property above reads its resource entry
        /// when accessed.
        /// </summary>
        public SettingsViewLocalizationManager() : base()
        {
        }
    }
}
