using System.Windows.Controls;

namespace CyneRix.ClientApp.Views;

/// <summary>
/// Interaction logic for SettingsAggregatorView.xaml
/// </summary>
public partial class SettingsAggregatorView : UserControl
{
    public SettingsAggregatorView()
    {
        InitializeComponent();
    }
}
