using System.Windows.Controls;

namespace CyneRix.ClientApp.Views;

/// <summary>
/// Interaction logic for ApplicationView.xaml
/// </summary>
public partial class ApplicationView : UserControl
{
    public ApplicationView()
    {
        InitializeComponent();
    }
}
