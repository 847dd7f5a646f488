using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CyneRix.ClientApp.Views;

/// <summary>
/// Interaction logic for LanguageSettingsView.xaml
/// </summary>
public partial class LanguageSettingsView : UserControl
{
    public LanguageSettingsView()
    {
        InitializeComponent();
    }
}
