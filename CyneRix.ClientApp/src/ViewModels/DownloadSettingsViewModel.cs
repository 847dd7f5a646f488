/*
 * Lets the user choose the download cache folder through a folder dialog and open it in Explorer.
 * A chosen path is saved through SettingsManager as a DownloadSettings holding only CacheLocation.
 * Both commands are created on first access and reused after that.
 */
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Settings;
using CyneRix.Core.Settings.Models;
using Prism.Commands;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;

namespace CyneRix.ClientApp.ViewModels;

public class DownloadSettingsViewModel : BaseViewModel
{
    private readonly IDialogService dialogService;
    private string cacheLocation;
    private ICommand openFolderDialogCommand;
    private ICommand openFolderCommand;

    public string CacheLocation
    {
        get => cacheLocation;
        private set => SetProperty(ref cacheLocation, value, () =>
        {
            // A null or empty path is never saved.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            OnDownloadSettingsUpdated();
        });
    }

    public ICommand OpenFolderDialogCommand =>
        openFolderDialogCommand ??= new DelegateCommand(OnOpenFolderDialogCommandExecuted);

    public ICommand OpenFolderCommand =>
        openFolderCommand ??= new DelegateCommand(OnOpenFolderCommandExecuted);


    public DownloadSettingsViewModel(IDialogService dialogService)
    {
        this.dialogService = dialogService;
    }

    private void OnOpenFolderDialogCommandExecuted()
    {
        var userSelectedFolder = dialogService.ShowFolderDialog(cacheLocation);
        // A null or empty result leaves both the location and the stored setting unchanged.
        if (string.IsNullOrEmpty(userSelectedFolder))
        {
            return;
        }

        CacheLocation = userSelectedFolder;
    }

    private void OnOpenFolderCommandExecuted()
    {
        // Reads the stored setting rather than the field; if that folder doesn't exist, nothing is
        // opened.
        var download = SettingsManager.GetDownloadSettings();

        if (Directory.Exists(download.CacheLocation))
        {
            Process.Start("explorer.exe", download.CacheLocation);
        }
    }

    private void OnDownloadSettingsUpdated()
    {
        SettingsManager.SetDownloadSettings(new DownloadSettings
        {
            CacheLocation = cacheLocation
        });
    }


    protected override void OnLoad()
    {
        var download = SettingsManager.GetDownloadSettings();
        // Assigning the field skips the setter, so loading doesn't write the value back.
        cacheLocation = download.CacheLocation;

        RaisePropertyChanged(nameof(CacheLocation));
    }
}
