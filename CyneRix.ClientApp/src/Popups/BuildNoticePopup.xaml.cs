/*
 * Notice shown when the user leaves the preview (beta) release channel; OK closes it with
 * DialogResult true.
 */
using System.Windows;
using MahApps.Metro.Controls;

namespace CyneRix.ClientApp.Popups;

public partial class BuildNoticePopup : MetroWindow
{
    public BuildNoticePopup()
    {
        InitializeComponent();
    }

    private void OnOkClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
    }
}
