/*
 * Backs the appearance toggles. Each property setter passes a callback to SetProperty that saves
 * all five flags through SettingsManager as one AppearanceSettings, and the desktop-shortcut flag
 * also creates or deletes a .lnk file on the user's Desktop. OnLoad copies the stored settings
 * into the backing fields directly, so loading never saves settings or touches the shortcut file.
 */
using CyneRix.ClientApp.Helper;
using CyneRix.ClientApp.Models;
using CyneRix.Core.Settings;
using CyneRix.Core.Settings.Models;
using System;
using System.IO;
using System.Reflection;

namespace CyneRix.ClientApp.ViewModels;

public class AppearanceSettingsViewModel : BaseViewModel
{
    private bool isDesktopShortcut;
    private bool isRemoveDesktopShortcuts;
    private bool isMinimizedWhenUpdating;
    private bool isOnTrayWhenMinimized;
    private bool isOnTrayWhenClosed;

    public bool IsDesktopShortcut
    {
        get => isDesktopShortcut;
        // The shortcut file is created or removed before the flags are saved, so the file on disk
        // follows the new value first.
        set => SetProperty(ref isDesktopShortcut, value, () =>
        {
            CreateOrRemoveDesktopShortcut(value);
            OnAppearanceSettingsChanged();
        });
    }

    public bool IsRemoveDesktopShortcuts
    {
        get => isRemoveDesktopShortcuts;
        set => SetProperty(ref isRemoveDesktopShortcuts, value, OnAppearanceSettingsChanged);
    }

    public bool IsMinimizedWhenUpdating
    {
        get => isMinimizedWhenUpdating;
        set => SetProperty(ref isMinimizedWhenUpdating, value, OnAppearanceSettingsChanged);
    }

    public bool IsOnTrayWhenMinimized
    {
        get => isOnTrayWhenMinimized;
        set => SetProperty(ref isOnTrayWhenMinimized, value, OnAppearanceSettingsChanged);
    }

    public bool IsOnTrayWhenClosed
    {
        get => isOnTrayWhenClosed;
        set => SetProperty(ref isOnTrayWhenClosed, value, OnAppearanceSettingsChanged);
    }

    private void OnAppearanceSettingsChanged()
    {
        // Every change writes a full snapshot of all five flags, so toggling one rewrites the
        // whole record.
        SettingsManager.SetAppearanceSettings(new AppearanceSettings
        {
            IsDesktopShortcut = IsDesktopShortcut,
            IsRemoveDesktopShortcuts = IsRemoveDesktopShortcuts,
            IsMinimizedWhenUpdating = IsMinimizedWhenUpdating,
            IsOnTrayWhenMinimized = IsOnTrayWhenMinimized,
            IsOnTrayWhenClosed = IsOnTrayWhenClosed
        });
    }

    private void CreateOrRemoveDesktopShortcut(bool toggle)
    {
        if (toggle)
        {
            // The shortcut points at the running executable and is given that executable's folder;
            // an existing file at the same path is passed to Shortcut.Create as is.
            Shortcut.Create(GetShortcut(), Environment.ProcessPath, null,
                Path.GetDirectoryName(Environment.ProcessPath)!, null,
                Environment.ProcessPath!);
            return;
        }

        // Removal checks that the file exists first, so turning the option off when no shortcut is
        // present does nothing.
        var shortcut = GetShortcut();
        if (File.Exists(shortcut))
        {
            File.Delete(shortcut);
        }
    }

    protected override void OnLoad()
    {
        var appearanceSettings = SettingsManager.GetAppearanceSettings();

        // Fields are set instead of properties so the setter callbacks don't run; the
        // notifications below then refresh the bound controls.
        isDesktopShortcut = appearanceSettings.IsDesktopShortcut;
        isRemoveDesktopShortcuts = appearanceSettings.IsRemoveDesktopShortcuts;
        isMinimizedWhenUpdating = appearanceSettings.IsMinimizedWhenUpdating;
        isOnTrayWhenMinimized = appearanceSettings.IsOnTrayWhenMinimized;
        isOnTrayWhenClosed = appearanceSettings.IsOnTrayWhenClosed;

        RaisePropertyChanged(nameof(IsDesktopShortcut));
        RaisePropertyChanged(nameof(IsRemoveDesktopShortcuts));
        RaisePropertyChanged(nameof(IsMinimizedWhenUpdating));
        RaisePropertyChanged(nameof(IsOnTrayWhenMinimized));
        RaisePropertyChanged(nameof(IsOnTrayWhenClosed));
    }

    private static string GetShortcut()
    {
        // For an entry assembly named "App", this yields "App.lnk" in the Desktop folder.
        var fileName = Path.GetFileName(Assembly.GetEntryAssembly()!.GetName().Name);
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
            $"{fileName}.lnk");
    }
}
