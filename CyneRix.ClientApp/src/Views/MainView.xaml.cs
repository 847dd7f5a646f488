/*
 * Main window (the shell): title bar, navigation list, the "Main" region and the terms-of-service
 * gate, all bound to MainViewModel through the view-model locator. Its size, position and state
 * are restored by Jot in the constructor and saved when it closes or moves to the tray. With the
 * tray options set in the appearance settings, minimizing or closing the visible window hides it
 * in the tray instead; otherwise, and whenever a hidden window is closed (the tray's Close item, an
 * application shutdown), closing runs App.InvokeShutdown; when the Windows session ends the window
 * is closed that way too, tray options or not. While a dialog is shown over it the window is
 * blurred.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Effects;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Controls.Dialogs;
using CyneRix.Core.Settings;

namespace CyneRix.ClientApp.Views;

public partial class MainView : Window, IBackgroundWindow
{
    private readonly ISettingsManager settingsManager;
    private readonly ITrayManager trayManager;
    private bool isSessionEnding;

    public MainView(ISettingsManager settingsManager, ITrayManager trayManager)
    {
        this.settingsManager = settingsManager;
        this.trayManager = trayManager;

        InitializeComponent();
        App.StateTracker.Track(this);
        Application.Current.SessionEnding += (_, _) =>
        {
            isSessionEnding = true;
            Close();
        };
    }

    public event EventHandler OnMovingToTray;

    public void ShowOverlay()
    {
        Effect = new BlurEffect
        {
            RenderingBias = RenderingBias.Performance,
            Radius = 5
        };
    }

    public void HideOverlay()
    {
        Effect = null;
    }

    /// <summary>
    /// Only a visible window goes to the tray, so the state restored before the first show does
    /// not.
    /// </summary>
    protected override void OnStateChanged(EventArgs e)
    {
        base.OnStateChanged(e);

        if (IsVisible && WindowState == WindowState.Minimized && (settingsManager.GetAppearanceSettings()?.IsOnTrayWhenMinimized ?? false))
        {
            MoveToTray();
        }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);

        if (!isSessionEnding && IsVisible && (settingsManager.GetAppearanceSettings()?.IsOnTrayWhenClosed ?? false))
        {
            e.Cancel = true;
            MoveToTray();
            return;
        }

        App.Instance?.InvokeShutdown();
    }

    /// <summary>
    /// The window is hidden before its state is saved, and a minimized one is saved as Normal, so
    /// the next start does not open minimized.
    /// </summary>
    private void MoveToTray()
    {
        trayManager.ShowOnTray();
        if (WindowState == WindowState.Minimized)
        {
            WindowState = WindowState.Normal;
        }

        OnMovingToTray?.Invoke(this, EventArgs.Empty);
    }
}
