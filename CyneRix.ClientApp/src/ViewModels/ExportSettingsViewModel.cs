/*
 * Backs a settings page with three commands created on first use: one shows an alert, one lists
 * the command-line option hints, and one resets settings once confirmed. Reset asks first, then
 * resets settings, then removes the scheduled task registered under TaskName.
 */
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using Prism.Commands;
using System.Windows.Input;

namespace CyneRix.ClientApp.ViewModels;

public class ExportSettingsViewModel : BaseViewModel
{
    /// <summary>
    /// Serves as both the confirmation dialog title and the scheduled task name that reset removes,
    /// so changing it affects both.
    /// </summary>
    private const string TaskName = "RallaTix";

    private readonly IDialogService dialogService;
    private readonly ISettingsManager settingsManager;
    private readonly ISystemTaskScheduler systemTaskScheduler;

    private ICommand? exportSettingsCommand;
    private ICommand? showCommandLineOptionsCommand;
    private ICommand? resetSettingsCommand;

    public ExportSettingsViewModel(IDialogService dialogService,
                                   ISettingsManager settingsManager,
                                   ISystemTaskScheduler systemTaskScheduler)
    {
        this.dialogService = dialogService;
        this.settingsManager = settingsManager;
        this.systemTaskScheduler = systemTaskScheduler;
    }

    /// <summary>
    /// Each command is built on first read and cached, so bindings always receive the same
    /// instance.
    /// </summary>
    public ICommand ExportSettingsCommand => exportSettingsCommand ??= new DelegateCommand(OnExportSettingsCommandExecuted);
    public ICommand ShowCommandLineOptionsCommand => showCommandLineOptionsCommand ??= new DelegateCommand(OnShowCommandLineOptionsCommandExecuted);
    public ICommand ResetSettingsCommand => resetSettingsCommand ??= new DelegateCommand(ResetSettingsCommandExecuted);

    private void OnExportSettingsCommandExecuted()
    {
        dialogService.ShowAlert("Not implemented yet");
    }

    private void OnShowCommandLineOptionsCommandExecuted()
    {
        var supportedCommands = CommandArgs.GetSupportedCommands();

        // Hints are separated by blank lines; with hints A and B the text ends with A, a blank
        // line, then B.
        dialogService.ShowAlert($"RallaTix Options:\n\n{string.Join("\n\n", supportedCommands.Select(c => c.Hint))}");
    }

    private void ResetSettingsCommandExecuted()
    {
        // A null result counts as no and changes nothing.
        if (!dialogService.ShowConfirmation("Are you sure you want to reset application settings to default?", TaskName).GetValueOrDefault())
            return;

        settingsManager.ResetToDefault();
        systemTaskScheduler.RemoveScheduledTask(TaskName);
    }
}
