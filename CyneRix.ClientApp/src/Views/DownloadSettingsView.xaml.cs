using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CyneRix.ClientApp.Views;

/// <summary>
/// Interaction logic for DownloadSettingsView.xaml
/// </summary>
public partial class DownloadSettingsView : UserControl
{
    public DownloadSettingsView()
    {
        InitializeComponent();
    }
}
