/*
 * Code-behind whose sole work is loading the control's XAML content through InitializeComponent
 * when it is constructed.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CyneRix.ClientApp.Views;

/// <summary>
/// Interaction logic for AppearanceSettingsView.xaml
/// </summary>
public partial class AppearanceSettingsView : UserControl
{
    public AppearanceSettingsView()
    {
        InitializeComponent();
    }
}
