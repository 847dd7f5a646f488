/*
 * Exposes the logging options for a settings view and writes them to storage as they change.
 * OnLoad fills the backing fields from SettingsManager.GetLoggingSettings and raises change
 * notifications, while later property assignments go through SetProperty with
 * OnLoggingsSettingsUpdated as the callback. The log folder can only be changed through
 * OpenFolderDialogCommand, which asks the injected dialog service for a folder and assigns it.
 */
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Settings;
using Prism.Commands;
using System.Windows.Input;

namespace CyneRix.ClientApp.ViewModels;

public class LoggingSettingsViewModel : BaseViewModel
{
	#region Fields

	private readonly IDialogService dialogService;

	private bool isLogsEnabled;
	private bool isMachineNameToLogs;
	private string logFilesLocation;
	private ICommand openFolderDialogCommand;

	#endregion

	#region Properties

	public bool IsLogsEnabled
	{
		get => isLogsEnabled;
		set => SetProperty(ref isLogsEnabled, value, OnLoggingsSettingsUpdated);
	}

	public bool IsMachineNameToLogs
	{
		get => isMachineNameToLogs;
		set => SetProperty(ref isMachineNameToLogs, value, OnLoggingsSettingsUpdated);
	}

		public string LogFilesLocation
	{
		get => logFilesLocation;
		// The setter is private, so the folder dialog command is the only way to change it. A null
		// or empty path is not saved.
		private set => SetProperty(ref logFilesLocation, value, () => 
		{
			if (string.IsNullOrEmpty(value))
				return;
			OnLoggingsSettingsUpdated();
		});
	}

	public ICommand OpenFolderDialogCommand => openFolderDialogCommand ??= new DelegateCommand(OnOpenFolderDialogCommandExecuted);

	#endregion

	#region Constructors

	public LoggingSettingsViewModel(IDialogService dialogService)
	{
		this.dialogService = dialogService;
	}
	#endregion

	#region Methods

	private void OnOpenFolderDialogCommandExecuted()
	{
		// The dialog opens at the current folder. A cancelled or empty result returns early and
		// leaves the stored location as it is.
		var folderPath = dialogService.ShowFolderDialog(logFilesLocation);

		if (string.IsNullOrEmpty(folderPath))
			return;

		LogFilesLocation = folderPath;
	}

	private void OnLoggingsSettingsUpdated()
	{
		// Builds the whole logging group from the current property values, so each single change
		// rewrites all three settings together.
		SettingsManager.SetLoggingSettings(new Core.Settings.Models.LoggingSettings()
		{
			IsLogsEnabled = IsLogsEnabled,
			IsMachineNameToLogs = IsMachineNameToLogs,
			LogFilesLocation = LogFilesLocation
		});
	}

	protected override void OnLoad()
	{
		var loggingSettings = SettingsManager.GetLoggingSettings();

		// Assigns the fields directly, so none of the save callbacks fire while loading; the three
		// notifications below then update the bound controls.
		isLogsEnabled = loggingSettings.IsLogsEnabled;
		isMachineNameToLogs = loggingSettings.IsMachineNameToLogs;
		logFilesLocation = loggingSettings.LogFilesLocation;

		RaisePropertyChanged(nameof(IsLogsEnabled));
		RaisePropertyChanged(nameof(IsMachineNameToLogs));
		RaisePropertyChanged(nameof(LogFilesLocation));
	}

	#endregion
}
