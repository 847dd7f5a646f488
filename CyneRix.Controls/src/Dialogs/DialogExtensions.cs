/*
 * Holds two attached dialog settings that any element can carry, each read and written through its
 * paired static getter and setter. It also has a helper that picks the window a dialog should
 * belong to.
 */
using System.Linq;
using System.Windows;

namespace CyneRix.Controls.Dialogs
{
    public static class DialogExtensions
    {
        #region Properties

        public static readonly DependencyProperty SizeToContentProperty = DependencyProperty.RegisterAttached(
            nameof(SizeToContent),
            typeof(SizeToContent),
            typeof(DialogExtensions),
            new PropertyMetadata(SizeToContent.Manual));

        /// <summary>
        /// The registered name must match the Get and Set method suffix, or XAML cannot resolve the
        /// attached property.
        /// </summary>
        public static readonly DependencyProperty CanResizeProperty = DependencyProperty.RegisterAttached(
            "CanResize",
            typeof(bool),
            typeof(DialogExtensions),
            new PropertyMetadata(true));

        #endregion

        #region Getters

        public static SizeToContent GetSizeToContent(this DependencyObject obj) => (SizeToContent)obj.GetValue(SizeToContentProperty);

        public static bool GetCanResize(this DependencyObject obj) => (bool)obj.GetValue(CanResizeProperty);

        /// <summary>
        /// Returns the first window that reports IsActive. If none is active, it falls back to
        /// MainWindow only while that window is visible, so a hidden main window with no active
        /// window gives null.
        /// </summary>
        public static Window? GetActiveWindow(this Application application) =>
            application.Windows?.OfType<Window>()
                ?.FirstOrDefault(w => w.IsActive)
            ?? (application.MainWindow?.IsVisible is true ? application.MainWindow : null);

        #endregion

        #region Setters

        public static void SetSizeToContent(DependencyObject obj, SizeToContent value) => obj.SetValue(SizeToContentProperty, value);

        public static void SetCanResize(DependencyObject obj, bool value) => obj.SetValue(CanResizeProperty, value);
        
        #endregion
    }
}
