using System.Windows.Controls;

namespace CyneRix.ClientApp.Views;

/// <summary>
/// Interaction logic for ExportSettingsView.xaml
/// </summary>
public partial class ExportSettingsView : UserControl
{
    public ExportSettingsView()
    {
        InitializeComponent();
    }
}
