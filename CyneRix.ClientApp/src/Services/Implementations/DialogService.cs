using MahApps.Metro.Controls;
using CyneRix.Controls.Dialogs;
using CyneRix.ClientApp.Popups;
using CyneRix.ClientApp.Services.Interfaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Unity;
using Unity.Resolution;

namespace CyneRix.ClientApp.Services.Implementations
{
    public class DialogService : IDialogService
    {
        private readonly IUnityContainer _container;
        public DialogService(IUnityContainer container)
        {
            _container = container;
        }
        public void Show<TView>(string title, params KeyValuePair<string, object>[] parameters) where TView : IDialogView
        {
            var activeWindow = Application.Current.GetActiveWindow();
            if (activeWindow is IBackgroundWindow backgroundWindow)
                backgroundWindow.ShowOverlay();
            var typedParameters = parameters.Select(param => new ParameterOverride(param.Key, param.Value)).ToArray();
            var view = _container.Resolve<TView>(typedParameters);
            var contentElement = view as FrameworkElement;

            var layoutGrid = new Grid
            {
                Height = contentElement.Height,
                Width = contentElement.Width,
                Background = Brushes.Transparent
            };
            layoutGrid.Children.Add(contentElement);

            var modal = new ModalWindow
            {
                Title = title,
                Content = layoutGrid,
                Owner = Application.Current.GetActiveWindow(),
                Width = contentElement.Width,
                Height = contentElement.Height + 35,
                SizeToContent = contentElement.GetSizeToContent(),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                AllowsTransparency = true,
                WindowStyle = WindowStyle.None,
                Background = Brushes.Transparent
            };

            view.OnClose += (s, e) => modal.Close();

            if (!contentElement.GetCanResize())
                modal.ResizeMode = ResizeMode.NoResize;

            modal.ShowDialog();

            if (activeWindow is IBackgroundWindow backgroundWindow1)
                backgroundWindow1.HideOverlay();
        }
        public void ShowAlert(object content)
        {
            var activeWindow = Application.Current.GetActiveWindow();
            if (activeWindow is IBackgroundWindow backgroundWindow)
                backgroundWindow.ShowOverlay();
            ActionDialog.ShowAlert(content);
            if (activeWindow is IBackgroundWindow backgroundWindow1)
                backgroundWindow1.HideOverlay();
        }
        public void ShowInfo(string title, object content)
        {
            var activeWindow = Application.Current.GetActiveWindow();
            if (activeWindow is IBackgroundWindow backgroundWindow)
                backgroundWindow.ShowOverlay();
            ActionDialog.ShowInfo(content, title);
            if (activeWindow is IBackgroundWindow backgroundWindow1)
                backgroundWindow1.HideOverlay();
        }
        public bool? ShowConfirmation(string message, string title, string okText = null, string noText = null)
        {
            okText ??= ClientApp.Localization.TranslationSource.Instance[".Common_Button_Yes"];
            noText ??= ClientApp.Localization.TranslationSource.Instance[".Common_Button_No"];
            var activeWindow = Application.Current.GetActiveWindow();
            if (activeWindow is IBackgroundWindow backgroundWindow)
                backgroundWindow.ShowOverlay();
            var result = ActionDialog.ShowConfirmation(message, title, okText, noText);
            if (activeWindow is IBackgroundWindow backgroundWindow1)
                backgroundWindow1.HideOverlay();
            return result;
        }
        public string ShowFileDialog(string extensions)
        {
            string filePath = null;
            var openFileDialog = new System.Windows.Forms.OpenFileDialog
            {
                Filter = extensions,
                CheckFileExists = true
            };
            var result = openFileDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                filePath = openFileDialog.FileName;
            }
            return filePath;
        }
        public string ShowFolderDialog(string initialDirectory = null)
        {
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (initialDirectory != null)
            {
                folderDialog.InitialDirectory = initialDirectory;
            }
            var result = folderDialog.ShowDialog();
            return result == System.Windows.Forms.DialogResult.OK ? folderDialog.SelectedPath : null;
        }
        public bool? ShowResultPopup<TWindow>() where TWindow : MetroWindow
        {
            var activeWindow = Application.Current.GetActiveWindow();
            if (activeWindow is IBackgroundWindow backgroundWindow)
                backgroundWindow.ShowOverlay();
            Window window = Activator.CreateInstance<TWindow>();
            window.ShowDialog();
            if (activeWindow is IBackgroundWindow backgroundWindow1)
                backgroundWindow1.HideOverlay();
            return window.DialogResult;
        }
        public string ShowSaveDialog(string fileName, string extensions, string initDir = null)
        {
            var saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = extensions;
            saveFileDialog.FileName = fileName;
            if (initDir != null)
            {
                saveFileDialog.InitialDirectory = initDir;
            }
            var result = saveFileDialog.ShowDialog();
            return result == System.Windows.Forms.DialogResult.OK ? saveFileDialog.FileName : null;
        }
        public bool? ShowConfirmation<TWindow>(ConfirmationArgs args) where TWindow : ConfirmationPopup
        {
            var activeWindow = Application.Current.GetActiveWindow();
            if (activeWindow is IBackgroundWindow backgroundWindow)
                backgroundWindow.ShowOverlay();
            ConfirmationPopup window = new(args);
            window.ShowDialog();
            if (activeWindow is IBackgroundWindow backgroundWindow1)
                backgroundWindow1.HideOverlay();
            return window.DialogResult;
        }
    }
}
