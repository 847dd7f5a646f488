/*
 * Presents the template editor as a dialog control. The constructor passes the edit arguments and
 * every injected service to a new view model, sets it as DataContext and makes this control its
 * Owner. Filter edits run the view model's ApplyFiltersCommand, and Close only raises OnClose for
 * the dialog host.
 */
using CyneRix.ClientApp.ViewModels;
using CyneRix.ClientApp.Services.Interfaces;
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CyneRix.Controls.Dialogs;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;

namespace CyneRix.ClientApp.Views;

/// <summary>
/// Interaction logic for EditAppCatalogTemplateView.xaml
/// </summary>
public partial class EditAppCatalogTemplateView : UserControl, IDialogView
{
    public EditAppCatalogTemplateView(EditTemplateArgs editTemplateArgs,
        IAppCatalogTransferService appCatalogTransferService, IApplicationManager applicationManager,
        IRegistryManager registryManager, IInstallerPipeline installerPipeline, ISettingsManager settingsManager)
    {
        InitializeComponent();

        // Owner gives the view model a reference back to this control.
        DataContext = new EditAppCatalogTemplateViewModel(editTemplateArgs,
            appCatalogTransferService, applicationManager, registryManager,
            installerPipeline, settingsManager)
        {
            Owner = this
        };
    }

    public event EventHandler<EventArgs> OnClose;
    /// <summary>
    /// Subscribers receive this control as sender; with no subscriber the call does nothing.
    /// </summary>
    public void Close() => OnClose?.Invoke(this, EventArgs.Empty);

    private void OnFiltersChanged(object sender, EventArgs e)
    {
        // The cast throws if DataContext no longer holds the view model set in the constructor.
        var command = ((EditAppCatalogTemplateViewModel)DataContext).ApplyFiltersCommand;
        if (command.CanExecute(null))
        {
            command.Execute(null);
        }
    }
}
