/*
 * Presents catalog import as a dialog control. The constructor builds an import view model from
 * the import arguments and four injected services. It sets that view model as DataContext with
 * this control as Owner. Close just raises OnClose so the hosting dialog can react.
 */
using CyneRix.ClientApp.ViewModels;
using CyneRix.ClientApp.Services.Interfaces;
using System;
using System.Windows.Controls;
using CyneRix.Controls.Dialogs;
using CyneRix.Core.Settings;

namespace CyneRix.ClientApp.Views;

/// <summary>
/// Interaction logic for ImportAppCatalogView.xaml
/// </summary>
public partial class ImportAppCatalogView : UserControl, IDialogView
{
    public ImportAppCatalogView(ImportArgs importArgs, IApplicationManager applicationManager,
        IRegistryManager registryManager, IInstallerPipeline installerPipeline, ISettingsManager settingsManager)
    {
        InitializeComponent();

        DataContext = new ImportAppCatalogViewModel(importArgs, applicationManager,
            registryManager, installerPipeline, settingsManager)
        {
            Owner = this
        };
    }

    /// <summary>
    /// Subscribers receive this control as sender and an empty EventArgs.
    /// </summary>
    public event EventHandler<EventArgs> OnClose;
    public void Close() => OnClose?.Invoke(this, EventArgs.Empty);

    private void OnFiltersChanged(object sender, EventArgs e)
    {
        var command = ((EditAppCatalogTemplateViewModel)DataContext).ApplyFiltersCommand;
        if (command.CanExecute(null))
        {
            command.Execute(null);
        }
    }
}
