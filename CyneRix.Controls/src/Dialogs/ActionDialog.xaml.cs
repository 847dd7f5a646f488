/*
 * Modal OK/Cancel window used through three static helpers. Each helper builds a new dialog owned
 * by the application's active window, places the caller's content in DialogContent and adjusts the
 * buttons. It then blocks in ShowDialog until a button, Enter or Escape closes the window. The
 * info and alert helpers hide Cancel, while the confirmation helper relabels both buttons and
 * returns the result.
 */
using System.Windows;
using MahApps.Metro.Controls;

namespace CyneRix.Controls.Dialogs;

public partial class ActionDialog : MetroWindow
{
    private const string InfoTitle = "Information";
    private const string AlertTitle = "Alert";
    private const string Yes = "Yes";
    private const string No = "No";

    public ActionDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The result is discarded, so OK, Enter and closing the window all simply dismiss it.
    /// </summary>
    public static void ShowInfo(object content, string title = InfoTitle)
    {
        var owner = Application.Current.GetActiveWindow();

        var dialog = new ActionDialog
        {
            Title = title,
            Owner = owner,
        };

        dialog.CancelButton.Visibility = Visibility.Collapsed;
        dialog.DialogContent.Content = content;

        dialog.ShowDialog();
    }

    /// <summary>
    /// Works like ShowInfo, except the title is always the fixed alert title and cannot be passed
    /// in.
    /// </summary>
    public static void ShowAlert(object content)
    {
        var owner = Application.Current.GetActiveWindow();

        var dialog = new ActionDialog
        {
            Title = AlertTitle,
            Owner = owner
        };

        dialog.CancelButton.Visibility = Visibility.Collapsed;
        dialog.DialogContent.Content = content;

        dialog.ShowDialog();
    }

    /// <summary>
    /// Returns true only when OK or Enter closes the dialog; the no button and Escape both give
    /// false.
    /// </summary>
    public static bool? ShowConfirmation(object content, string title = "RallaTix", string okText = Yes,
        string noText = No)
    {
        var owner = Application.Current.GetActiveWindow();

        var dialog = new ActionDialog
        {
            Title = title,
            Owner = owner
        };

        dialog.CancelButton.Content = noText;
        dialog.OkButton.Content = okText;
        dialog.DialogContent.Content = content;

        return dialog.ShowDialog();
    }

    private void OnOkClick(object sender, RoutedEventArgs e)
    {
        // This value becomes the result that ShowConfirmation returns.
        DialogResult = true;
        Close();
    }

    private void OnCancelClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
