/*
 * Code-behind for the logging settings view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace CyneRix.ClientApp.Views {

    public partial class LoggingSettingsView : UserControl {

        public LoggingSettingsView() {
            InitializeComponent();
        }
    }
}
