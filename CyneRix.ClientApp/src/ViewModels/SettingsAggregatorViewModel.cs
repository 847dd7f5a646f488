/*
 * Backs the settings screen: each bindable property keeps one setting, and a change saves the
 * whole section it belongs to (download, appearance, technical or templates) through
 * SettingsManager and then publishes SettingsChanged. OnLoad fills the backing fields straight
 * from SettingsManager, the registry and the task scheduler, so loading never triggers those save
 * callbacks. Some settings also act on the system: the theme and language apply at once, autostart
 * adds or removes a startup task, and the beta flag rewrites the updater.ini URL and the registry
 * Channel value. Reset and import first write the stored settings, then ApplySettings compares the
 * new values with the properties still loaded, and only then does OnLoad refresh the screen.
 */
using CyneRix.ClientApp.Events;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Localization;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Popups;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.ClientApp.Views;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using CyneRix.Core.Settings.Models;
using Newtonsoft.Json;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Unity;

namespace CyneRix.ClientApp.ViewModels;

public class SettingsAggregatorViewModel : BaseViewModel
{
    /// <summary>
    /// Scope label passed to telemetry with each reported settings change; only the Technical scope
    /// is used in this class.
    /// </summary>
    private const string TechnicalScope = "Technical";
    private const string AppearanceScope = "Appearance";
    private const string DownloadScope = "Download";
    private const string TemplatesAndSettingsScope = "Templates and Settings";
    /// <summary>
    /// Name of the weekly update task that UpdateScheduledTask creates and that reset removes.
    /// </summary>
    private const string TaskName = "RallaTix Home Updater - Update Apps";
    /// <summary>
    /// Name of the startup task that IsAutostart adds or removes and that LoadTechnicalOptions
    /// checks for.
    /// </summary>
    private const string StartupTaskName = "RallaTix Home Updater - Startup";
    /// <summary>
    /// Name of the registry value that holds the release channel; it is read in OnLoad and written
    /// in UpdateReleaseChannel.
    /// </summary>
    private const string ChannelProperty = "Channel";
    private const string Production = "Production";
    private const string Preview = "Preview";
    private const string PROD_URL = "https://updates.example/public/RallaTix_HomeUpdater_Production_Updates.txt";
    private const string BETA_URL = "https://updates.example/public/RallaTix_HomeUpdater_Preview_Updates.txt";
    /// <summary>
    /// Filter string for the open and save file dialogs, so only .json files are offered.
    /// </summary>
    private static readonly string JsonExtension = "JSON file (*.json)|*.json";
    private readonly ISystemTaskScheduler scheduler;
    private readonly IUpdaterConfigurator updaterConfigurator;
    private readonly IRegistryManager registryManager;
    private readonly IThemesManager themesManager;
    private readonly IAppCatalogTransferService appCatalogTransferService;
    private readonly ILocalizationService localizationService;
    private readonly IColorsBinder colorsBinder;

    private string cacheLocation;
    private string portableLocation;
    private bool isKeepInstallers;
    private bool uncompressPortableApps;

    private bool isMinimizedWhenUpdating;
    private bool isOnTrayWhenMinimized;
    private bool isOnTrayWhenClosed;
    private bool isRemoveDesktopShortcuts;
    private bool isGroupAppsLibrary;
    private string selectedTheme;
    private string selectedLanguage;
    private BindableColor selectedOutdatedColor;
    private BindableColor selectedUpToDateColor;

    private bool isAutoUpdateOnOpen;
    private bool isAutoAppsCloseBeforeUpdate;
    private bool isAutoUpdateForAllApps;
    private bool isSilentInstall;
    private bool isVelverenAutoUpdate;
    private bool isRestorePointBeforeUpdate;
    private bool isVelverenBeta;
    private bool isInstallx32;
    private bool isAutostart;
    private string logFilesLocation;
    /// <summary>
    /// Release channel read from the registry in OnLoad; it defaults to Production and is refreshed
    /// only on the next OnLoad.
    /// </summary>
    private string Channel { get; set; }
    /// <summary>
    /// Scheduler read from settings in OnLoad; ApplySettings compares an imported scheduler with it
    /// to decide whether to rebuild the task.
    /// </summary>
    private Scheduler CurrentScheduler { get; set; }
    public string CacheLocation
    {
        get => cacheLocation;
        // The setter is private because the value only comes from the folder dialog; an empty
        // value is still stored in the field, but the callback returns early, so nothing is saved.
        private set => SetProperty(ref cacheLocation, value, () =>
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            SetDownloadOptions();
        });
    }

    public string PortableLocation
    {
        get => portableLocation;
        private set => SetProperty(ref portableLocation, value, () =>
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            SetDownloadOptions();
        });
    }

    public bool IsKeepInstallers
    {
        get => isKeepInstallers;
        // A change rewrites all four download settings at once, because SetDownloadOptions builds
        // the record from every field.
        set => SetProperty(ref isKeepInstallers, value, SetDownloadOptions);
    }

    public bool UncompressPortableApps
    {
        get => uncompressPortableApps;
        set => SetProperty(ref uncompressPortableApps, value, SetDownloadOptions);
    }

    public bool IsMinimizedWhenUpdating
    {
        get => isMinimizedWhenUpdating;
        set => SetProperty(ref isMinimizedWhenUpdating, value, SetAppearanceOptions);
    }

    public bool IsOnTrayWhenMinimized
    {
        get => isOnTrayWhenMinimized;
        set => SetProperty(ref isOnTrayWhenMinimized, value, SetAppearanceOptions);
    }

    public bool IsOnTrayWhenClosed
    {
        get => isOnTrayWhenClosed;
        set => SetProperty(ref isOnTrayWhenClosed, value, SetAppearanceOptions);
    }

    public bool IsRemoveDesktopShortcuts
    {
        get => isRemoveDesktopShortcuts;
        set => SetProperty(ref isRemoveDesktopShortcuts, value, SetAppearanceOptions);
    }

    public bool IsGroupAppsLibrary
    {
        get => isGroupAppsLibrary;
        set => SetProperty(ref isGroupAppsLibrary, value, SetAppearanceOptions);
    }

    public IEnumerable<string> Themes => Theme.SupportedThemes;
    public string SelectedTheme
    {
        get => selectedTheme;
        set
        {
            if (value == null)
            {
                return;
            }

            // The theme is applied before SetProperty, so it applies even when the value has not
            // changed; the reset, save and rebind below run only on a real change.
            themesManager.ApplyTheme(value);
            SetProperty(ref selectedTheme, value, () =>
                {
                    // A new theme resets both label colors to Red and Green before saving, so the
                    // saved appearance holds those defaults and not the old picks.
                    ResetColors();
                    SetAppearanceOptions();
                    colorsBinder.BindColors();
                });
        }
    }

    public IEnumerable<string> Languages { get; } = new[]
    {
        "English",
        "German",
        "French",
        "Dutch",
        "Italian",
        "Spanish",
        "Portuguese (Brazil)",
        "Portuguese"
    };

    public string SelectedLanguage
    {
        get => selectedLanguage;
        set
        {
            if (value == null)
            {
                return;
            }

            // The localization is applied before the value is stored, so any text raised by the
            // property change is already in the new language.
            localizationService.ApplyLocalization(value);
            SetProperty(ref selectedLanguage, value, SetAppearanceOptions);
        }
    }

    /// <summary>
    /// Builds new BindableColor objects from the binder's name-to-color pairs on every read, so
    /// lookups by Name such as "Red" return fresh instances.
    /// </summary>
    public IEnumerable<BindableColor> BindableColors => colorsBinder.GetAvailableColors()
        .Select(s => new BindableColor { Name = s.Key, Color = s.Value });

    public BindableColor SelectedOutdatedColor
    {
        get => selectedOutdatedColor;
        set
        {
            // BindColors runs only when SetProperty reports that the value changed; setting the
            // same color again neither saves nor rebinds.
            if (SetProperty(ref selectedOutdatedColor, value, SetAppearanceOptions))
            {
                colorsBinder.BindColors();
            }
        }
    }

    public BindableColor SelectedUpToDateColor
    {
        get => selectedUpToDateColor;
        set
        {
            if (SetProperty(ref selectedUpToDateColor, value, SetAppearanceOptions))
            {
                colorsBinder.BindColors();
            }
        }
    }

    private DownloadProgressStyle downloadProgressStyle = DownloadProgressStyle.CircleWithDownloadSpeed;
    public DownloadProgressStyle DownloadProgressStyle
    {
        get => downloadProgressStyle;
        set => SetProperty(ref downloadProgressStyle, value, SetAppearanceOptions);
    }

    public bool IsAutoUpdateOnOpen
    {
        get => isAutoUpdateOnOpen;
        set => SetProperty(ref isAutoUpdateOnOpen, value, () => SetTechnicalOptions());
    }

    public bool IsAutoAppsCloseBeforeUpdate
    {
        get => isAutoAppsCloseBeforeUpdate;
        set => SetProperty(ref isAutoAppsCloseBeforeUpdate, value, () => SetTechnicalOptions());
    }

    public bool IsAutoUpdateForAllApps
    {
        get => isAutoUpdateForAllApps;
        set => SetProperty(ref isAutoUpdateForAllApps, value, () => SetTechnicalOptions());
    }

    public bool IsSilentInstall
    {
        get => isSilentInstall;
        set => SetProperty(ref isSilentInstall, value, () =>
        {
            SetTechnicalOptions();
            // Reports the new value after saving; for example, checking the box sends scope
            // Technical, setting "Silent Install" and value "True".
            Telemetry.ReportSettingsChangedTelemetry(TechnicalScope, "Silent Install", $"{isSilentInstall}");
        });
    }

    public bool IsVelverenAutoUpdate
    {
        get => isVelverenAutoUpdate;
        set => SetProperty(ref isVelverenAutoUpdate, value, () => SetTechnicalOptions());
    }

    public bool IsRestorePointBeforeUpdate
    {
        get => isRestorePointBeforeUpdate;
        set => SetProperty(ref isRestorePointBeforeUpdate, value, () => SetTechnicalOptions());
    }

    public bool IsVelverenBeta
    {
        get => isVelverenBeta;
        // The only technical setter that passes isChannelChanged, so toggling it also switches the
        // updater channel before the settings are saved.
        set => SetProperty(ref isVelverenBeta, value, () => SetTechnicalOptions(isChannelChanged: true));
    }

    public bool IsInstallx32
    {
        get => isInstallx32;
        set => SetProperty(ref isInstallx32, value, () => SetTechnicalOptions());
    }

    public bool IsAutostart
    {
        get => isAutostart;
        // The flag is saved first and then the startup task is changed; if the task call fails,
        // ToggleAutostart shows an alert, but the saved flag and the checkbox keep the new value.
        set => SetProperty(ref isAutostart, value, () =>
        {
            SetTechnicalOptions();
            ToggleAutostart(value);
        });
    }

    private LogPrefix machineLogPrefix;
    public LogPrefix MachineLogPrefix
    {
        get => machineLogPrefix;
        set => SetProperty(ref machineLogPrefix, value, () => SetTechnicalOptions());
    }

    public string LogFilesLocation
    {
        get => logFilesLocation;
        private set => SetProperty(ref logFilesLocation, value, () =>
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            SetTechnicalOptions();
        });
    }

    private List<AppCatalogTemplate> templates = new();
    public List<AppCatalogTemplate> Templates
    {
        get => templates;
        set => SetProperty(ref templates, value, () => RaisePropertyChanged(nameof(HasTemplates)));
    }

    /// <summary>
    /// Null-safe: a null list gives a lifted comparison that is false, so an empty or missing list
    /// hides the templates section.
    /// </summary>
    public bool HasTemplates => Templates?.Count > 0;

    private ICommand removeTemplateCommand;
    public ICommand RemoveTemplateCommand => removeTemplateCommand ??= new DelegateCommand<AppCatalogTemplate>(OnRemoveTemplateCommandExecuted);

    private ICommand editTemplateCommand;
    public ICommand EditTemplateCommand => editTemplateCommand ??= new DelegateCommand<AppCatalogTemplate>(OnEditTemplateCommandExecuted);

    private ICommand resetSettingsCommand;
    public ICommand ResetSettingsCommand => resetSettingsCommand ??= new DelegateCommand(OnResetSettingsCommandExecuted);

    private ICommand showCommandLineOptionsCommand;
    public ICommand ShowCommandLineOptionsCommand => showCommandLineOptionsCommand ??= new DelegateCommand(OnShowCommandLineOptionsCommandExecuted);

    private ICommand exportAppsCatalogCommand;
    public ICommand ExportAppsCatalogCommand => exportAppsCatalogCommand ??= new DelegateCommand(OnExportAppsCatalogCommandExecuted);

    private ICommand importAppsCatalogCommand;
    public ICommand ImportAppsCatalogCommand => importAppsCatalogCommand ??= new DelegateCommand(OnImportAppsCatalogCommandExecuted);

    private ICommand importAppSettingsCommand;
    public ICommand ImportAppSettingsCommand => importAppSettingsCommand ??= new DelegateCommand(OnImportAppSettingsCommandExecuted);

    private ICommand exportAppSettingsCommand;
    public ICommand ExportAppSettingsCommand => exportAppSettingsCommand ??= new DelegateCommand(OnExportAppSettingsCommandExecuted);

    /// <summary>
    /// Only stores the services; nothing is read until OnLoad runs.
    /// </summary>
    public SettingsAggregatorViewModel(ISystemTaskScheduler systemTaskScheduler, IUpdaterConfigurator updaterConfigurator, IRegistryManager registryManager, IThemesManager themesManager, IAppCatalogTransferService appCatalogTransferService, ILocalizationService localizationService, IColorsBinder colorsBinder)
    {
        this.scheduler = systemTaskScheduler;
        this.updaterConfigurator = updaterConfigurator;
        this.registryManager = registryManager;
        this.themesManager = themesManager;
        this.appCatalogTransferService = appCatalogTransferService;
        this.localizationService = localizationService;
        this.colorsBinder = colorsBinder;
    }

    /// <summary>
    /// Writes the backing fields instead of the properties, so the setters' save callbacks do not
    /// fire while loading; the views are notified afterwards in one batch.
    /// </summary>
    private void LoadDownloadOptions()
    {
        var info = SettingsManager.GetDownloadSettings();

        cacheLocation = info.CacheLocation;
        portableLocation = info.PortablesLocation;
        isKeepInstallers = info.IsKeepInstallers;
        uncompressPortableApps = info.UncompressPortableApps;

        RaisePropertiesChanged(nameof(CacheLocation), nameof(PortableLocation), nameof(IsKeepInstallers), nameof(UncompressPortableApps));
    }

    /// <summary>
    /// Saves the full download section from the current fields; every download setter calls this,
    /// so one change stores all four values.
    /// </summary>
    private void SetDownloadOptions()
    {
        var info = new DownloadSettings
        {
            CacheLocation = cacheLocation,
            PortablesLocation = portableLocation,
            IsKeepInstallers = isKeepInstallers,
            UncompressPortableApps = uncompressPortableApps
        };

        SettingsManager.SetDownloadSettings(info);
        EventAggregator.GetEvent<SettingsChanged>().Publish(new());
    }

    /// <summary>
    /// A null color falls back to the names Red and Green, so the stored appearance always has
    /// label color names.
    /// </summary>
    private void SetAppearanceOptions()
    {
        var appearanceSettings = new AppearanceSettings
        {
            IsMinimizedWhenUpdating = IsMinimizedWhenUpdating,
            IsOnTrayWhenMinimized = IsOnTrayWhenMinimized,
            IsOnTrayWhenClosed = IsOnTrayWhenClosed,
            IsRemoveDesktopShortcuts = IsRemoveDesktopShortcuts,
            IsGroupAppsLibrary = IsGroupAppsLibrary,
            Theme = SelectedTheme,
            Language = SelectedLanguage,
            OutdatedLabelColor = SelectedOutdatedColor?.Name ?? "Red",
            UpToDateLabelColor = SelectedUpToDateColor?.Name ?? "Green",
            DownloadProgressStyle = DownloadProgressStyle
        };

        SettingsManager.SetAppearanceSettings(appearanceSettings);
        EventAggregator.GetEvent<SettingsChanged>().Publish(new());
    }

    private void LoadAppearanceOptions()
    {
        var settings = SettingsManager.GetAppearanceSettings();

        isMinimizedWhenUpdating = settings.IsMinimizedWhenUpdating;
        isOnTrayWhenMinimized = settings.IsOnTrayWhenMinimized;
        isOnTrayWhenClosed = settings.IsOnTrayWhenClosed;
        isRemoveDesktopShortcuts = settings.IsRemoveDesktopShortcuts;
        isGroupAppsLibrary = settings.IsGroupAppsLibrary;
        // A stored theme or language not in the supported lists falls back to Dark or English;
        // string.Equals here compares case-sensitively.
        selectedTheme = Themes.FirstOrDefault(t => string.Equals(t, settings.Theme)) ?? "Dark";
        selectedLanguage = Languages.FirstOrDefault(t => string.Equals(t, settings.Language)) ?? "English";
        // The colors are looked up by stored name in BindableColors; a name the binder does not
        // offer leaves that selection null.
        downloadProgressStyle = settings.DownloadProgressStyle;

        var (outdatedColor, upToDateColor) = GetSelectedColors(settings);
        selectedOutdatedColor = outdatedColor;
        selectedUpToDateColor = upToDateColor;

        RaisePropertyChanged(nameof(SelectedUpToDateColor));
        RaisePropertiesChanged(
            nameof(IsMinimizedWhenUpdating), nameof(IsOnTrayWhenMinimized),
            nameof(IsOnTrayWhenClosed), nameof(IsRemoveDesktopShortcuts),
            nameof(IsGroupAppsLibrary), nameof(SelectedTheme),
            nameof(SelectedLanguage), nameof(SelectedOutdatedColor), nameof(SelectedUpToDateColor),
            nameof(DownloadProgressStyle));
    }

    private (BindableColor OutdatedColor, BindableColor UpToDateColor) GetSelectedColors(AppearanceSettings appearance)
    {
        // The defaults apply only when both names are empty; if just one is empty, that one is
        // looked up by an empty name and comes back null.
        if (string.IsNullOrEmpty(appearance.OutdatedLabelColor) &&
            string.IsNullOrEmpty(appearance.UpToDateLabelColor))
        {
            var defaultOutdatedColor = BindableColors.FirstOrDefault(x => x.Name == "Red");
            var defaultUpToDateColor = BindableColors.FirstOrDefault(x => x.Name == "Green");

            return (defaultOutdatedColor, defaultUpToDateColor);
        }

        var outdatedColor = BindableColors.FirstOrDefault(x => x.Name == appearance.OutdatedLabelColor);
        var upToDateColor = BindableColors.FirstOrDefault(x => x.Name == appearance.UpToDateLabelColor);

        return (outdatedColor, upToDateColor);
    }

    /// <summary>
    /// Writes the fields directly, so no save happens here; SelectedTheme's callback saves right
    /// after. It throws if the binder offers no Red or Green.
    /// </summary>
    private void ResetColors()
    {
        selectedOutdatedColor = BindableColors.FirstOrDefault(x => x.Name == "Red");
        selectedUpToDateColor = BindableColors.FirstOrDefault(x => x.Name == "Green");

        if (selectedUpToDateColor == null || selectedOutdatedColor == null)
        {
            throw new InvalidOperationException("Default colors were not found.");
        }

        RaisePropertiesChanged(nameof(SelectedOutdatedColor), nameof(SelectedUpToDateColor));
    }

    /// <summary>
    /// Like the other Load methods, this sets fields directly so that loading does not save the
    /// settings or toggle the startup task.
    /// </summary>
    private void LoadTechnicalOptions()
    {
        var technical = SettingsManager.GetTechnicalSettings();

        isAutoUpdateOnOpen = technical.IsAutoUpdateOnOpen;
        isAutoAppsCloseBeforeUpdate = technical.IsAutoAppsCloseBeforeUpdate;
        isAutoUpdateForAllApps = technical.IsAutoUpdateForAllApps;
        isSilentInstall = technical.IsSilentInstall;
        isVelverenAutoUpdate = technical.IsVelverenAutoUpdate;
        isRestorePointBeforeUpdate = technical.IsRestorePointBeforeUpdate;
        isVelverenBeta = technical.IsVelverenBeta;
        isInstallx32 = technical.IsInstallx32;
        logFilesLocation = technical.LogFilesLocation;
        machineLogPrefix = technical.MachineLogPrefix;
        // Both branches come to whether the startup task exists, so the checkbox shows what the
        // task scheduler holds, not the stored flag.
        isAutostart = technical.IsAutostart
            ? technical.IsAutostart && scheduler.IsTaskExists(StartupTaskName)
            : scheduler.IsTaskExists(StartupTaskName);

        RaisePropertyChanged(nameof(IsAutoUpdateOnOpen));
        RaisePropertyChanged(nameof(IsAutoAppsCloseBeforeUpdate));
        RaisePropertyChanged(nameof(IsAutoUpdateForAllApps));
        RaisePropertyChanged(nameof(IsSilentInstall));
        RaisePropertyChanged(nameof(IsVelverenAutoUpdate));
        RaisePropertyChanged(nameof(IsRestorePointBeforeUpdate));
        RaisePropertyChanged(nameof(IsVelverenBeta));
        RaisePropertyChanged(nameof(IsInstallx32));
        RaisePropertyChanged(nameof(LogFilesLocation));
        RaisePropertyChanged(nameof(MachineLogPrefix));
        RaisePropertyChanged(nameof(IsAutostart));
    }

    /// <summary>
    /// Every technical setter routes here; the full TechnicalSettings record is rebuilt from the
    /// current properties and saved, then SettingsChanged is published.
    /// </summary>
    private void SetTechnicalOptions(bool isChannelChanged = false)
    {
        if (isChannelChanged)
        {
            // Show a notice when leaving the 'Preview' channel
            if (string.Equals(Channel, Preview, StringComparison.OrdinalIgnoreCase) && !IsVelverenBeta)
            {
                // Channel still holds the value from the last OnLoad, so the notice shows only
                // when the app was loaded on Preview and the box has just been cleared.
                DialogService.ShowResultPopup<BuildNoticePopup>();
            }

            // Runs before the settings are saved, so a failure in the updater.ini or registry
            // update is only logged and the IsVelverenBeta flag is still saved.
            UpdateReleaseChannel(IsVelverenBeta);
        }

        var technicalSettings = new TechnicalSettings
        {
            IsAutoUpdateOnOpen = IsAutoUpdateOnOpen,
            IsAutoAppsCloseBeforeUpdate = IsAutoAppsCloseBeforeUpdate,
            IsAutoUpdateForAllApps = IsAutoUpdateForAllApps,
            IsSilentInstall = IsSilentInstall,
            IsVelverenAutoUpdate = IsVelverenAutoUpdate,
            IsRestorePointBeforeUpdate = IsRestorePointBeforeUpdate,
            IsVelverenBeta = IsVelverenBeta,
            IsInstallx32 = IsInstallx32,
            LogFilesLocation = LogFilesLocation,
            MachineLogPrefix = MachineLogPrefix,
            IsAutostart = IsAutostart
        };

        SettingsManager.SetTechnicalSettings(technicalSettings);
        EventAggregator.GetEvent<SettingsChanged>().Publish(new());
    }

    /// <summary>
    /// Errors are caught here and shown as an alert with the operation in words, for example
    /// "Unable to remove from startup", and also logged.
    /// </summary>
    private void ToggleAutostart(bool value)
    {
        var operation = value ? "add to" : "remove from";
        try
        {
            if (value)
            {
                scheduler.CreateStartupTask(StartupTaskName);
            }
            else
            {
                scheduler.RemoveScheduledTask(StartupTaskName);
            }
        }
        catch (Exception ex)
        {
            var message = $"Unable to {operation} startup due to an error:\n{ex.Message}";
            DialogService.ShowAlert(message);
            Logger.LogError(message, ex);
        }
    }

    /// <summary>
    /// Keeps the updater's server URL and the registry Channel value in step: beta maps to Preview
    /// and the beta URL, otherwise Production and the production URL.
    /// </summary>
    private void UpdateReleaseChannel(bool isBeta)
    {
        var channel = isBeta ? Preview : Production;
        try
        {
            var serverLocation = isBeta ? BETA_URL : PROD_URL;

            // updater.ini is expected beside the running executable; a read failure stops the
            // method before the registry is touched.
            var directory = Path.GetDirectoryName(Environment.ProcessPath);
            var location = Path.Combine(directory, "updater.ini");

            var config = updaterConfigurator.ReadUpdaterConfiguration(location);
            config.ReplaceValue("URL", serverLocation);
            updaterConfigurator.SetUpdaterConfiguration(location, config);

            // The registry write follows the ini write, so a failure in the ini step leaves both
            // unchanged, while a registry failure leaves the new URL in place.
            var registryUpdateCommand = new RegistryUpdateCommand("SOFTWARE\\RallaTix\\RallaTix Home Updater\\", [new(ChannelProperty, channel)]);
            registryManager.UpdateRegistry(registryUpdateCommand);

            Logger.LogInfo($"Release channel has been updated to '{channel}'");
        }
        catch (Exception ex)
        {
            // Failures are only logged, with no alert, so the user is not told when the channel
            // switch did not happen.
            Logger.LogError($"Failed to update configuration in updater.ini file due to an error {ex.Message}", ex);
        }
    }

    private void LoadTemplateOptions()
    {
        var templateSettings = SettingsManager.GetTemplateSettings();

        // Newest-modified first; because add and update append to the list, this reload is what
        // puts a changed template back in order.
        templates = templateSettings.Templates
            .OrderByDescending(t => t.Modified).ToList();

        // Both names are raised because the field was set directly and Templates' setter, which
        // raises HasTemplates, was bypassed.
        RaisePropertiesChanged(nameof(HasTemplates));
        RaisePropertiesChanged(nameof(Templates));
    }

    /// <summary>
    /// Saves a new list built by ToList, so later edits to Templates do not alter the
    /// TemplateSettings object that was handed to SettingsManager.
    /// </summary>
    public void SetTemplateOptions()
    {
        var templateSettings = new TemplateSettings
        {
            Templates = Templates.ToList()
        };

        SettingsManager.SetTemplateSettings(templateSettings);
    }

    private void OnRemoveTemplateCommandExecuted(AppCatalogTemplate template)
    {
        // Only an explicit true goes ahead; Remove returning false (template not in the list) also
        // skips the save and reload.
        var result = DialogService.ShowConfirmation(string.Format(GetLocalized("SettingsView_RemoveTemplateConfirmation_MessageFormat"), template.Name));
        if (result == true && Templates.Remove(template))
        {
            SetTemplateOptions();
            EventAggregator.GetEvent<SettingsChanged>().Publish(new());
            // Reloading after the save rebuilds the list from storage, so the screen matches what
            // was written.
            LoadTemplateOptions();
        }
    }

    private void OnEditTemplateCommandExecuted(AppCatalogTemplate template)
    {
        // The dialog gets template.Copy() instead of the listed object, with an export flag taken
        // from Action == "Export"; the result comes back through OnUpdateCallback.
        var args = new EditTemplateArgs(template.Action == "Export", template.FilePath, template.Copy(), OnUpdateCallback);
        DialogService.Show<EditAppCatalogTemplateView>("Apps Edit", new KeyValuePair<string, object>("editTemplateArgs", args));
    }

    private void OnShowCommandLineOptionsCommandExecuted()
    {
        // Shows each supported command's Hint as one block, with a blank line between entries.
        var commands = CommandArgs.GetSupportedCommands();
        DialogService.ShowAlert($"RallaTix Options:\n\n{string.Join("\n\n", commands.Select(c => c.Hint))}");
    }

    private void OnResetSettingsCommandExecuted()
    {
        var result = DialogService.ShowConfirmation(GetLocalized("SettingsView_ResetSettingsConfirmation_Message"));
        if (result != true)
        {
            return;
        }

        // Stored settings are reset first; ApplySettings then compares the defaults with the
        // properties that still hold the old values, which is why it runs before OnLoad.
        SettingsManager.ResetToDefault();

        // The weekly update task is removed outright; no scheduler is passed to ApplySettings, so
        // no task is recreated.
        scheduler.RemoveScheduledTask(TaskName);
        ApplySettings("Dark", false);
        OnLoad();

        EventAggregator.GetEvent<SettingsChanged>().Publish(new());
    }

    /// <summary>
    /// async void, so every error, including errors from the awaited import, has to be caught here;
    /// nothing is returned to the command.
    /// </summary>
    private async void OnImportAppsCatalogCommandExecuted()
    {
        try
        {
            var filePath = DialogService.ShowFileDialog(JsonExtension);
            // A cancelled dialog gives no real path, which File.Exists treats as missing, so the
            // method just returns.
            if (!File.Exists(filePath))
            {
                return;
            }

            var info = await appCatalogTransferService.ImportAsync(filePath);
            // The import dialog adds the template through OnAddTemplateCallback once the user
            // confirms.
            var args = new ImportArgs(filePath, info, OnAddTemplateCallback);
            DialogService.Show<ImportAppCatalogView>("Apps Import", new KeyValuePair<string, object>("importArgs", args));
        }
        catch (Exception ex)
        {
            DialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToImportAppCatalog_MessageFormat"), ex.Message));
        }
    }

    /// <summary>
    /// A null template (dialog closed without a result) is ignored; otherwise it is appended, saved
    /// and the list reloaded into Modified order.
    /// </summary>
    private void OnAddTemplateCallback(AppCatalogTemplate template)
    {
        if (template == null)
        {
            return;
        }

        templates.Add(template);
        SetTemplateOptions();
        LoadTemplateOptions();
    }

    /// <summary>
    /// Replaces by Id: the old entry, if any, is removed and the edited one appended; for example,
    /// editing the second of three templates removes it, adds it at the end, and the reload then
    /// sorts all three by Modified.
    /// </summary>
    private void OnUpdateCallback(AppCatalogTemplate template)
    {
        if (template == null)
        {
            return;
        }

        var originalTemplate = Templates.FirstOrDefault(t => t.Id == template.Id);
        if (originalTemplate != null)
        {
            // Templates and templates are the same list here, so removing through the property
            // changes the list that the Add below appends to.
            var originalIndex = Templates.IndexOf(originalTemplate);
            if (originalIndex >= 0)
            {
                Templates.RemoveAt(originalIndex);
            }
        }

        templates.Add(template);
        SetTemplateOptions();
        LoadTemplateOptions();
    }

    private void OnExportAppsCatalogCommandExecuted()
    {
        try
        {
            // The export dialog reports its resulting template through the same callback as
            // import, so an export is also stored as a template.
            var args = new ExportArgs(OnAddTemplateCallback);
            DialogService.Show<ExportAppCatalogView>("Apps Export", new KeyValuePair<string, object>("exportArgs", args));
        }
        catch (Exception ex)
        {
            DialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToExportAppCatalog_MessageFormat"), string.Empty, ex.Message));
        }
    }

    private void OnExportAppSettingsCommandExecuted()
    {
        string filePath = null;
        try
        {
            // Offers a default name built from today's date in yyyy-MM-dd form; an empty result
            // means the dialog was cancelled.
            filePath = DialogService.ShowSaveDialog($"Home-Updater-App-Settings-{DateTime.Now:yyyy-MM-dd}.json", JsonExtension);
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            var settings = SettingsManager.ExportSettings();
            // Indented output with null members left out, so the file holds only values that are
            // set.
            var jsonSerializedContent = JsonConvert.SerializeObject(settings, new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                NullValueHandling = NullValueHandling.Ignore
            });

            File.WriteAllText(filePath, jsonSerializedContent);

            DialogService.ShowAlert(string.Format(GetLocalized("SettingsView_SettingsExported_MessageFormat"), Path.GetFileName(filePath)));
        }
        catch (Exception ex)
        {
            DialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToExportSettings_MessageFormat"), filePath, ex.Message));
        }
    }

    private void OnImportAppSettingsCommandExecuted()
    {
        string filePath = null;
        try
        {
            filePath = DialogService.ShowFileDialog(JsonExtension);
            if (!File.Exists(filePath))
            {
                return;
            }

            var jsonContent = File.ReadAllText(filePath);
            // A file that is not valid JSON throws here and ends in the failure alert; a parsed
            // object that fails IsValid is turned into an exception so it takes the same path.
            var settings = JsonConvert.DeserializeObject<SerializableSettings>(jsonContent);
            if (!SerializableSettings.IsValid(settings))
            {
                throw new InvalidOperationException("File can't be imported due to invalid JSON schema.");
            }

            // Settings are stored before ApplySettings, which still compares against the old
            // properties; OnLoad then shows the imported values.
            SettingsManager.ImportSettings(settings);

            DialogService.ShowAlert(string.Format(GetLocalized("SettingsView_SettingsImported_MessageFormat"), Path.GetFileName(filePath)));

            // Theme, channel and both schedulers from the file are applied to the system, since
            // importing settings alone does not change them.
            ApplySettings(settings.AppearanceSettings.Theme, settings.TechnicalSettings.IsVelverenBeta, settings.Scheduler, settings.NotificationScheduler);
            OnLoad();

            EventAggregator.GetEvent<SettingsChanged>().Publish(new());
        }
        catch (Exception ex)
        {
            DialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToImportSettings_MessageFormat"), filePath, ex.Message));
        }
    }

    /// <summary>
    /// The parameter named scheduler hides the injected field inside this method and in
    /// UpdateScheduledTask, which is why those resolve the task scheduler from the container.
    /// </summary>
    private void ApplySettings(string theme, bool isBetaChannel, Scheduler scheduler = null, NotificationScheduler notificationScheduler = null)
    {
        // Case-insensitive compare, so "dark" against a selected "Dark" does not reapply the
        // theme.
        if (!string.Equals(theme, SelectedTheme, StringComparison.OrdinalIgnoreCase))
        {
            themesManager.ApplyTheme(theme);
        }

        if (isBetaChannel != IsVelverenBeta)
        {
            UpdateReleaseChannel(isBetaChannel);
        }

        // The update task is rebuilt only when the scheduler differs from the one read at load, by
        // Scheduler's own equality; the notification task is rebuilt every time one is given.
        if (scheduler != null && !Equals(CurrentScheduler, scheduler))
        {
            UpdateScheduledTask(scheduler);
        }

        if (notificationScheduler != null)
        {
            UpdateNotificationScheduledTask(notificationScheduler);
        }
    }

    private void UpdateScheduledTask(Scheduler scheduler)
    {
        // Moves one day at a time until the weekday matches and the time is not past. For example,
        // on a Wednesday at 10:00 with Monday 09:00 chosen, it goes from Wednesday 09:00 through
        // to the next Monday 09:00; with Wednesday 09:00 chosen, it lands a week later.
        static DateTime GetStartDateTime(DayOfWeek selectedDay, DateTime selectedDate)
        {
            while (selectedDate.DayOfWeek != selectedDay || DateTime.Now > selectedDate)
            {
                selectedDate = selectedDate.AddDays(1);
            }
            return selectedDate;
        }

        // Tries several 12- and 24-hour formats in the invariant culture, then keeps only the hour,
        // minute and second and puts them on today's date, so GetStartDateTime can move forward
        // from today.
        static DateTime ParseTimestamp(string timestamp)
        {
            var now = DateTime.Now;
            var formats = new[] { "HHmm", "Hmm", "HH\\:mm", "H\\:mm\\:ss", "H:mm", "h:mm tt" };

            _ = DateTime.TryParseExact(timestamp, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedDate);
            return new DateTime(now.Year, now.Month, now.Day, parsedDate.Hour, parsedDate.Minute, parsedDate.Second);
        }

        // Only an active scheduler creates or replaces the task; an inactive one leaves any
        // existing task as it is.
        if (scheduler.IsActive)
        {
            var taskOptions = new TaskCreationOption
            {
                Name = TaskName,
                DayOfWeek = scheduler.DayOfWeek,
                Arguments = scheduler.IsTaskVisible ? "/auto" : "/silent",
                RepeatOption = scheduler.RepeatOption,
                IsEnabled = scheduler.IsTaskEnabled,
                Executable = Environment.ProcessPath,
                StartTime = GetStartDateTime(scheduler.DayOfWeek, ParseTimestamp(scheduler.Time)),
                RunWhenLoggedOrNot = scheduler.RunWhenLoggedOrNot,
                Description = "VELVEREN apps updating scheduler task",
                IsRunWhenAvailable = scheduler.IsRunAsap,
            };

            try
            {
                var taskScheduler = App.UnityContainer.Resolve<ISystemTaskScheduler>();
                taskScheduler.CreateScheduledTask(taskOptions);
            }
            catch (Exception ex)
            {
                DialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToCreateTask_MessageFormat"), TaskName, ex.Message));
                Logger.LogException(ex);
            }
        }
    }

    private void UpdateNotificationScheduledTask(NotificationScheduler scheduler)
    {
        try
        {
            // Starts from the default notification options and overrides only the interval in
            // hours and the enabled flag.
            var taskOptions = HourlyTaskCreationOption.GetDefaultOptionForNotificationScheduler();
            taskOptions.HoursInterval = scheduler.CheckInterval;
            taskOptions.IsEnabled = scheduler.IsTaskEnabled;

            var taskScheduler = App.UnityContainer.Resolve<ISystemTaskScheduler>();
            taskScheduler.CreateHourlyScheduledTask(taskOptions);
        }
        catch (Exception ex)
        {
            DialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToCreateTask_MessageFormat"), HourlyTaskCreationOption.GetDefaultOptionForNotificationScheduler().Name, ex.Message));
            Logger.LogException(ex);
        }
    }

    private ICommand setFolderCommand;
    public ICommand SetFolderCommand => setFolderCommand ??= new DelegateCommand<string>(OnSetFolderCommandExecuted);

    private ICommand openFolderCommand;
    public ICommand OpenFolderCommand => openFolderCommand ??= new DelegateCommand<string>(OnOpenFolderCommandExecuted);

    /// <summary>
    /// The parameter comes from the view and must be Cache, Portable or Logs; anything else throws
    /// before any dialog opens.
    /// </summary>
    private void OnSetFolderCommandExecuted(string folderType)
    {
        var currentFolder = folderType switch
        {
            "Cache" => cacheLocation,
            "Portable" => portableLocation,
            "Logs" => logFilesLocation,
            _ => throw new NotImplementedException("Unknown folder type")
        };

        // The dialog opens at the current folder for that type; a cancelled or empty choice leaves
        // the setting untouched.
        var folder = DialogService.ShowFolderDialog(currentFolder);
        if (string.IsNullOrEmpty(folder))
        {
            return;
        }

        // Assigning through the properties runs their save callbacks, so the new folder is stored
        // at once.
        switch (folderType)
        {
            case "Cache":
                CacheLocation = folder;
                break;
            case "Portable":
                PortableLocation = folder;
                break;
            case "Logs":
                LogFilesLocation = folder;
                break;
            default:
                throw new NotImplementedException("Unknown folder type");
        }
    }

    private void OnOpenFolderCommandExecuted(string folderType)
    {
        var folder = folderType switch
        {
            "Cache" => cacheLocation,
            "Portable" => portableLocation,
            "Logs" => logFilesLocation,
            _ => throw new NotImplementedException("Unknown folder type")
        };

        // Explorer opens only for a folder that exists; a missing or empty path does nothing.
        if (Directory.Exists(folder))
        {
            _ = Process.Start(new ProcessStartInfo("explorer.exe") { ArgumentList = { folder } });
        }
    }

    /// <summary>
    /// Runs each time the view loads: it first takes the channel and scheduler snapshots that
    /// SetTechnicalOptions and ApplySettings compare against, then loads every section from
    /// storage.
    /// </summary>
    protected override void OnLoad()
    {
        var registry = registryManager.GetRegistryObject(RegistryQuery.InstallerQuery, r => r != null);

        // A missing registry object or value gives Production.
        Channel = registry?.Get<string>(ChannelProperty, Production) ?? Production;
        CurrentScheduler = SettingsManager.GetScheduler();

        LoadDownloadOptions();
        LoadTechnicalOptions();
        LoadAppearanceOptions();
        LoadTemplateOptions();
    }

    /// <summary>
    /// Raises one change notification per name given, in order.
    /// </summary>
    private void RaisePropertiesChanged(params string[] props)
    {
        foreach (var prop in props)
        {
            RaisePropertyChanged(prop);
        }
    }
}
