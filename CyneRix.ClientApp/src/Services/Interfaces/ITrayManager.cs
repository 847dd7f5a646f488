/*
 * Declares tray handling for a main WPF window, set up with it.
 */
using System.Windows;

namespace CyneRix.ClientApp.Services.Interfaces
{
    public interface ITrayManager
    {
        void Initialize(Window mainWindow);
        void Exit();
        void ShowOnTray(string balloonMessage = null);
        void Restore();
    }
}
