/*
 * Code-behind for the borderless main window. It lets the user drag the window with the left mouse
 * button and chooses the logo image that matches the theme taken from the command arguments.
 */
using CyneRix.UpdaterApp.Common;
using CyneRix.UpdaterApp.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ILogger = CyneRix.Core.Services.Interfaces.ILogger;

namespace CyneRix.UpdaterApp.Views
{
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        void OnLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is pressed, so other buttons are ignored
            // here.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        void OnLogoLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is Image image))
            {
                return;
            }

            // The comparison is ordinal and case-sensitive, so "light" or a missing theme gets the
            // dark logo.
            if (string.Equals(CommandArgs.Theme, "Light"))
            {
                image.Source = ImageHelper.GetLogoImage("logo-light");
            }
                
            else
            {
                image.Source = ImageHelper.GetLogoImage("logo-dark");
            }
        }
    }
}
