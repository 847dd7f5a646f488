/*
 * Keeps the main window's notification-area icon (a WinForms NotifyIcon with the program's own
 * icon). ShowOnTray hides the window and shows the icon, with a balloon when a message is given;
 * Restore, the icon's double-click and its Open item show the window again and hide the icon. The
 * Close item closes the hidden window, which MainView treats as a real close (App.InvokeShutdown).
 * The menu texts are read when the menu opens, so they follow the current language. Exit removes
 * the icon.
 */
using System.Windows;
using CyneRix.ClientApp.Localization;
using CyneRix.ClientApp.Services.Interfaces;
using Forms = System.Windows.Forms;

namespace CyneRix.ClientApp.Services.Implementations;

public class TrayManager : ITrayManager
{
    private const int BalloonTimeout = 3000;

    private Window mainWindow;
    private Forms.NotifyIcon notifyIcon;

    public void Initialize(Window mainWindow)
    {
        this.mainWindow = mainWindow;

        var openItem = new Forms.ToolStripMenuItem();
        openItem.Click += (s, e) => Restore();
        var closeItem = new Forms.ToolStripMenuItem();
        closeItem.Click += (s, e) => CloseMainWindow();

        var menu = new Forms.ContextMenuStrip();
        menu.Items.AddRange(new Forms.ToolStripItem[] { openItem, closeItem });
        menu.Opening += (s, e) =>
        {
            openItem.Text = TranslationSource.Instance[".Dialogs_Tray_Commands_Open"];
            closeItem.Text = TranslationSource.Instance[".Dialogs_Tray_Commands_Close"];
        };

        notifyIcon = new Forms.NotifyIcon
        {
            Icon = System.Drawing.Icon.ExtractAssociatedIcon(Environment.ProcessPath),
            ContextMenuStrip = menu,
            Visible = false
        };
        notifyIcon.DoubleClick += (s, e) => Restore();
    }

    public void ShowOnTray(string balloonMessage = null)
    {
        mainWindow.Hide();
        notifyIcon.Text = mainWindow.Title;
        notifyIcon.Visible = true;

        if (!string.IsNullOrEmpty(balloonMessage))
        {
            notifyIcon.ShowBalloonTip(BalloonTimeout, mainWindow.Title, balloonMessage, Forms.ToolTipIcon.Info);
        }
    }

    public void Restore()
    {
        mainWindow.Show();
        if (mainWindow.WindowState == WindowState.Minimized)
        {
            mainWindow.WindowState = WindowState.Normal;
        }

        mainWindow.Activate();
        notifyIcon.Visible = false;
    }

    public void Exit()
    {
        notifyIcon.Visible = false;
        notifyIcon.Dispose();
    }

    private void CloseMainWindow()
    {
        mainWindow.Hide();
        mainWindow.Close();
    }
}
