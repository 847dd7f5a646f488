/*
 * Presents catalog export as a dialog control. Its DataContext is an export view model built from
 * the export arguments and two injected services, with this control as Owner. Filter changes run
 * the view model's ApplyFiltersCommand, and Close only raises OnClose for the dialog host.
 */
using CyneRix.ClientApp.ViewModels;
using CyneRix.ClientApp.Services.Interfaces;
using System;
using System.Windows.Controls;
using CyneRix.Controls.Dialogs;
using CyneRix.Core.Services.Interfaces;

namespace CyneRix.ClientApp.Views;

/// <summary>
/// Interaction logic for ExportAppCatalogView.xaml
/// </summary>
public partial class ExportAppCatalogView : UserControl, IDialogView
{
    public ExportAppCatalogView(ExportArgs exportArgs, IApplicationManager applicationManager, IAppCatalogTransferService appCatalogTransferService)
    {
        InitializeComponent();

        DataContext = new ExportAppCatalogViewModel(exportArgs, applicationManager, appCatalogTransferService)
        {
            Owner = this
        };
    }

    public event EventHandler<EventArgs> OnClose;
    public void Close() => OnClose?.Invoke(this, EventArgs.Empty);

    private void OnFiltersChanged(object sender, EventArgs e)
    {
        var command = ((ExportAppCatalogViewModel)DataContext).ApplyFiltersCommand;
        // CanExecute is checked first, so a disabled filter command is skipped instead of run.
        if (command.CanExecute(null))
        {
            command.Execute(null);
        }
    }
}
