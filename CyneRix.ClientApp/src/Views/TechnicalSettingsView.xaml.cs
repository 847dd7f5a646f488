/*
 * Code-behind for the technical settings view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace CyneRix.ClientApp.Views {

    public partial class TechnicalSettingsView : UserControl {

        public TechnicalSettingsView() {
            InitializeComponent();
        }
    }
}
