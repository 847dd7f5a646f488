/*
 * In-app replacement of a toast for the scheduled "check apps" run: a small topmost window in the
 * bottom-right corner of the work area with the message and an action button captioned with the
 * given title. The button raises ActivatePopup, the close button (or closing the window otherwise)
 * DismissPopup, and the end of the duration AutoClosePopup; a duration of 0 keeps the popup open.
 * The popup closes itself after raising one of the three events, and raises only one.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using MahApps.Metro.Controls;

namespace CyneRix.ClientApp.Popups;

public partial class NotificationPopup : MetroWindow
{
    private const double ScreenMargin = 12;

    private readonly DispatcherTimer autoCloseTimer;
    private bool isAnswered;

    public NotificationPopup(string message, string title, int duration)
    {
        InitializeComponent();
        MessageText.Text = message;
        ActivateButton.Content = title;

        if (duration > 0)
        {
            autoCloseTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(duration) };
            autoCloseTimer.Tick += (s, e) => Answer(AutoClosePopup);
        }
    }

    public event EventHandler ActivatePopup;

    public event EventHandler DismissPopup;

    public event EventHandler AutoClosePopup;

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        Left = SystemParameters.WorkArea.Right - ActualWidth - ScreenMargin;
        Top = SystemParameters.WorkArea.Bottom - ActualHeight - ScreenMargin;
        autoCloseTimer?.Start();
    }

    private void OnActivateClick(object sender, RoutedEventArgs e)
    {
        Answer(ActivatePopup);
    }

    private void OnDismissClick(object sender, RoutedEventArgs e)
    {
        Answer(DismissPopup);
    }

    private void OnWindowClosing(object sender, CancelEventArgs e)
    {
        if (!isAnswered)
        {
            isAnswered = true;
            autoCloseTimer?.Stop();
            DismissPopup?.Invoke(this, EventArgs.Empty);
        }
    }

    private void Answer(EventHandler handler)
    {
        isAnswered = true;
        autoCloseTimer?.Stop();
        handler?.Invoke(this, EventArgs.Empty);
        Close();
    }
}
