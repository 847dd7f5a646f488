/*
 * Exposes the technical options for a settings view, covering the update, install and beta
 * switches, the machine-name logging flag and the log folder, and saves them to storage as they
 * change. OnLoad copies the stored TechnicalSettings into the backing fields and raises a
 * notification for each property. Every later assignment goes through SetProperty with
 * OnTechnicalSettingsUpdate as the callback, and that callback writes the full group of ten
 * values. Two commands handle the log folder: one picks a new folder through the injected dialog
 * service, and the other opens the saved folder in Explorer.
 */
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Settings;
using Prism.Commands;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;

namespace CyneRix.ClientApp.ViewModels;

public class TechnicalSettingsViewModel : BaseViewModel
{
	#region Fields

	private readonly IDialogService dialogService;

	private bool isAutoUpdateOnOpen;
	private bool isAutoAppsCloseBeforeUpdate;
	private bool isAutoUpdateForAllApps;
	private bool isSilentInstall;
	private bool isVelverenAutoUpdate;
	private bool isRestorePointBeforeUpdate;
	private bool isVelverenBeta;
	private bool isInstallx32;
	private bool isMachineNameToLogs;
	private string logFilesLocation;
	private ICommand openFolderDialogCommand;
	private ICommand openFolderCommand;

	#endregion

	#region Properties

	/// <summary>
	/// Every boolean property below has the same shape: it stores through SetProperty and passes
	/// OnTechnicalSettingsUpdate as the callback that saves the whole group.
	/// </summary>
	public bool IsAutoUpdateOnOpen
	{
		get => isAutoUpdateOnOpen;
		set => SetProperty(ref isAutoUpdateOnOpen, value, OnTechnicalSettingsUpdate);
	}

	public bool IsAutoAppsCloseBeforeUpdate
	{
		get => isAutoAppsCloseBeforeUpdate;
		set => SetProperty(ref isAutoAppsCloseBeforeUpdate, value, OnTechnicalSettingsUpdate);
	}

	public bool IsAutoUpdateForAllApps
	{
		get => isAutoUpdateForAllApps;
		set => SetProperty(ref isAutoUpdateForAllApps, value, OnTechnicalSettingsUpdate);
	}

	public bool IsSilentInstall
	{
		get => isSilentInstall;
		set => SetProperty(ref isSilentInstall, value, OnTechnicalSettingsUpdate);
	}

	public bool IsVelverenAutoUpdate
	{
		get => isVelverenAutoUpdate;
		set => SetProperty(ref isVelverenAutoUpdate, value, OnTechnicalSettingsUpdate);
	}

	public bool IsRestorePointBeforeUpdate
	{
		get => isRestorePointBeforeUpdate;
		set => SetProperty(ref isRestorePointBeforeUpdate, value, OnTechnicalSettingsUpdate);
	}

	public bool IsVelverenBeta
	{
		get => isVelverenBeta;
		set => SetProperty(ref isVelverenBeta, value, OnTechnicalSettingsUpdate);
	}

	public bool IsInstallx32
	{
		get => isInstallx32;
		set => SetProperty(ref isInstallx32, value, OnTechnicalSettingsUpdate);
	}

	public bool IsMachineNameToLogs
	{
		get => isMachineNameToLogs;
		set => SetProperty(ref isMachineNameToLogs, value, OnTechnicalSettingsUpdate);
	}

	public string LogFilesLocation
	{
		get => logFilesLocation;
		// Only the folder dialog command assigns this property. A null or empty value does not
		// trigger a save.
		private set => SetProperty(ref logFilesLocation, value, () => 
		{
			if (string.IsNullOrEmpty(value))
				return;
			OnTechnicalSettingsUpdate();
		});
	}

	public ICommand OpenFolderDialogCommand => openFolderDialogCommand ??= new DelegateCommand(OnOpenFolderDialogCommandExecuted);

	public ICommand OpenFolderCommand => openFolderCommand ??= new DelegateCommand(OnOpenFolderCommandExecuted);

	#endregion

	#region Constructors

	public TechnicalSettingsViewModel(IDialogService dialogService)
	{
		this.dialogService = dialogService;
	}
	#endregion

	#region Methods

	private void OnOpenFolderCommandExecuted()
	{
		// Reads the location from SettingsManager rather than from the logFilesLocation field, so
		// Explorer opens whatever folder was last saved.
		var technicalSettings = SettingsManager.GetTechnicalSettings();

		// If the folder does not exist, for example after it was deleted or when no path was ever
		// set, the command does nothing.
		if (Directory.Exists(technicalSettings.LogFilesLocation))
		{
			// Starts Explorer with the folder path as its argument, which opens that folder in a
			// new window.
			Process.Start("explorer.exe", technicalSettings.LogFilesLocation);
		}
	}

	private void OnOpenFolderDialogCommandExecuted()
	{
		// The dialog starts at the current folder. A cancelled or empty result returns before the
		// property is touched.
		var folderPath = dialogService.ShowFolderDialog(logFilesLocation);

		if (string.IsNullOrEmpty(folderPath))
			return;

		LogFilesLocation = folderPath;
	}

	private void OnTechnicalSettingsUpdate()
	{
		// Takes all ten values from the current properties, so changing any single option writes a
		// complete TechnicalSettings object.
		SettingsManager.SetTechnicalSettings(new Core.Settings.Models.TechnicalSettings()
		{
			IsAutoUpdateOnOpen = IsAutoUpdateOnOpen,
			IsAutoAppsCloseBeforeUpdate = IsAutoAppsCloseBeforeUpdate,
			IsAutoUpdateForAllApps = IsAutoUpdateForAllApps,
			IsSilentInstall = IsSilentInstall,
			IsVelverenAutoUpdate = IsVelverenAutoUpdate,
			IsRestorePointBeforeUpdate = IsRestorePointBeforeUpdate,
			IsVelverenBeta = IsVelverenBeta,
			IsInstallx32 = IsInstallx32,
			IsMachineNameToLogs = IsMachineNameToLogs,
			LogFilesLocation = LogFilesLocation
		});
	}

	protected override void OnLoad()
	{
		var technicalSettings = SettingsManager.GetTechnicalSettings();

		// Writes the fields directly instead of the properties, so loading does not call
		// OnTechnicalSettingsUpdate ten times and save the values it just read.
		isAutoUpdateOnOpen = technicalSettings.IsAutoUpdateOnOpen;
		isAutoAppsCloseBeforeUpdate = technicalSettings.IsAutoAppsCloseBeforeUpdate;
		isAutoUpdateForAllApps = technicalSettings.IsAutoUpdateForAllApps;
		isSilentInstall = technicalSettings.IsSilentInstall;
		isVelverenAutoUpdate = technicalSettings.IsVelverenAutoUpdate;
		isRestorePointBeforeUpdate = technicalSettings.IsRestorePointBeforeUpdate;
		isVelverenBeta = technicalSettings.IsVelverenBeta;
		isInstallx32 = technicalSettings.IsInstallx32;
		isMachineNameToLogs = technicalSettings.IsMachineNameToLogs;
		logFilesLocation = technicalSettings.LogFilesLocation;

		// Without these notifications the bound controls would keep showing their old values after
		// a load.
		RaisePropertyChanged(nameof(IsAutoUpdateOnOpen));
		RaisePropertyChanged(nameof(IsAutoAppsCloseBeforeUpdate));
		RaisePropertyChanged(nameof(IsAutoUpdateForAllApps));
		RaisePropertyChanged(nameof(IsSilentInstall));
		RaisePropertyChanged(nameof(IsVelverenAutoUpdate));
		RaisePropertyChanged(nameof(IsRestorePointBeforeUpdate));
		RaisePropertyChanged(nameof(IsVelverenBeta));
		RaisePropertyChanged(nameof(IsInstallx32));
		RaisePropertyChanged(nameof(IsMachineNameToLogs));
		RaisePropertyChanged(nameof(LogFilesLocation));
	}
	#endregion
}
