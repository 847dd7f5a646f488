using System.Windows.Controls;

namespace CyneRix.ClientApp.Views;

/// <summary>
/// Interaction logic for SchedulerView.xaml
/// </summary>
public partial class SchedulerView : UserControl
{
    public SchedulerView()
    {
        InitializeComponent();
    }
}
