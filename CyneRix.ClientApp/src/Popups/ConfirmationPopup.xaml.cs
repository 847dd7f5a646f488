/*
 * Yes/no question shown by IDialogService.ShowConfirmation<ConfirmationPopup>: the texts and button
 * captions come from the ConfirmationArgs. Yes gives DialogResult true; No or closing the window
 * gives false.
 */
using System.Windows;
using MahApps.Metro.Controls;

namespace CyneRix.ClientApp.Popups;

public partial class ConfirmationPopup : MetroWindow
{
    public ConfirmationPopup(ConfirmationArgs args)
    {
        InitializeComponent();
        DataContext = args;
    }

    private void OnYesClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
    }
}
