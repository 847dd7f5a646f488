/*
 * Shows the terms-of-service text in a RichTextBox and exposes a bindable ConfirmCommand for the
 * confirm action. The RTF document is loaded from an embedded resource chosen by the active theme
 * when the control loads and again whenever the themes manager reports a system theme selection.
 * Hyperlinks in the document open in the default handler only when they are absolute http or https
 * addresses.
 */
using CyneRix.ClientApp.Services.Interfaces;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Resources;
using Unity;

namespace CyneRix.ClientApp.Views.NavigationViews {

    public partial class TosConfirmation : UserControl {

        private const string DarkDocumentUri = "pack://application:,,,/CyneRix.ClientApp;component/Assets/Docs/tos-102224-dark.rtf";
        private const string LightDocumentUri = "pack://application:,,,/CyneRix.ClientApp;component/Assets/Docs/tos-102224-light.rtf";

        /// <summary>
        /// Dependency property backing ConfirmCommand, so the command can be bound in XAML; its
        /// default is null.
        /// </summary>
        public static readonly DependencyProperty ConfirmCommandProperty =
            DependencyProperty.Register(nameof(ConfirmCommand), typeof(ICommand), typeof(TosConfirmation), new PropertyMetadata(null));

        /// <summary>
        /// Resolved from the application's Unity container at construction, before the constructor
        /// body subscribes to its theme event.
        /// </summary>
        private readonly IThemesManager themesManager = App.UnityContainer.Resolve<IThemesManager>();

        public TosConfirmation() {
            InitializeComponent();
            Loaded += OnLoaded;
            themesManager.OnSystemThemeSelected += OnSystemThemeSelected;
        }

        public ICommand ConfirmCommand {
            get => (ICommand)GetValue(ConfirmCommandProperty);
            set => SetValue(ConfirmCommandProperty, value);
        }

        private void OnSystemThemeSelected(object sender, EventArgs e) {
            LoadDocument();
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            LoadDocument();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e) {
            // Matches the document page width to the control's current width, so text wraps to the
            // visible area.
            Rtb.Document.PageWidth = Rtb.ActualWidth;
        }

        private void LoadDocument() {
            // Lowercased so "Light" also matches; any other theme name, including unknown ones,
            // gets the dark document.
            string theme = themesManager.GetActiveTheme().ToLower();
            StreamResourceInfo document;
            switch (theme) {
                case "light":
                    document = Application.GetResourceStream(new Uri(LightDocumentUri));
                    break;
                default:
                    document = Application.GetResourceStream(new Uri(DarkDocumentUri));
                    break;
            }

            using var stream = document.Stream;
            // Loading into a range covering the whole document replaces any earlier content, so a
            // theme change swaps the text instead of appending it.
            new TextRange(Rtb.Document.ContentStart, Rtb.Document.ContentEnd).Load(stream, DataFormats.Rtf);
            // Reapplied after every load so the text keeps a 40-unit right margin.
            Rtb.Document.PagePadding = new Thickness(0, 0, 40, 0);
        }

        private void OnRequestNavigate(object sender, RequestNavigateEventArgs e) {
            try {
                // Links that are not absolute or use another scheme are ignored, and any error
                // while opening is swallowed.
                if (Uri.TryCreate(e.Uri.ToString(), UriKind.Absolute, out Uri uri)
                    && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)) {
                    Process.Start(new ProcessStartInfo {
                        FileName = uri.ToString(),
                        UseShellExecute = true
                    });
                }
            } catch {
            }
        }
    }
}
