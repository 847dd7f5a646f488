/*
 * A contract for the app's dialogs: dialog views shown by type with named parameters, alerts and
 * info boxes, yes/no confirmations, folder, open and save pickers that return a path string, and
 * popups chosen by their window type.
 */
using System.Windows;
using MahApps.Metro.Controls;
using CyneRix.ClientApp.Popups;
using CyneRix.Controls.Dialogs;

namespace CyneRix.ClientApp.Services.Interfaces;

public interface IDialogService
{
    void Show<TView>(string title, params KeyValuePair<string, object>[] parameters) where TView : IDialogView;

    void ShowAlert(object content);

    void ShowInfo(string title, object content);

    string ShowFolderDialog(string initialDirectory = null);

    bool? ShowConfirmation(string message, string title = "Fabrikam Updater", string okText = null, string noText = null);

    string ShowSaveDialog(string fileName, string extensions, string initDir = null);

    string ShowFileDialog(string extensions);

    /// <summary>
    /// The popup type is given as a type argument, limited to MetroWindow or ConfirmationPopup
    /// subclasses.
    /// </summary>
    bool? ShowResultPopup<TWindow>() where TWindow : MetroWindow;

    bool? ShowConfirmation<TWindow>(ConfirmationArgs args) where TWindow : ConfirmationPopup;
}
