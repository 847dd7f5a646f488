/*
 * Code-behind for the installed-applications tab that forwards filter changes and per-row toggle
 * button clicks to commands on its InstalledApplicationTabViewModel. Each toggle handler takes the
 * row's application from the button's DataContext and runs the matching command only if CanExecute
 * allows it. The two popup handlers set the popup's horizontal offset from its measured width.
 */
using CyneRix.ClientApp.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CyneRix.ClientApp.Views {

    public partial class InstalledApplicationTabView : UserControl {

        /// <summary>
        /// Null when the DataContext is not an InstalledApplicationTabViewModel, and the handlers
        /// below use it without a null check.
        /// </summary>
        private InstalledApplicationTabViewModel ViewModel => DataContext as InstalledApplicationTabViewModel;

        public InstalledApplicationTabView() {
            InitializeComponent();
        }

        private void OnFiltersChanged(object sender, EventArgs e) {
            // Runs the filter command with a null parameter each time any filter raises its change
            // event.
            ViewModel.FilterCommand.Execute(null);
        }

        private void OnToggleUpdateClick(object sender, RoutedEventArgs e) {
            // Clicks from anything other than a Button bound to an InstalledApplicationViewModel
            // row are ignored.
            if (!(sender is Button button) || !(button.DataContext is InstalledApplicationViewModel application)) {
                return;
            }

            if (!ViewModel.ToggleAutoUpdateCommand.CanExecute(application)) {
                return;
            }
            ViewModel.ToggleAutoUpdateCommand.Execute(application);
        }

        private void OnToggleInstallClick(object sender, RoutedEventArgs e) {
            if (!(sender is Button button) || !(button.DataContext is InstalledApplicationViewModel application)) {
                return;
            }

            if (!ViewModel.ToggleAutoInstallCommand.CanExecute(application)) {
                return;
            }
            ViewModel.ToggleAutoInstallCommand.Execute(application);
        }

        private void OnToggleScanClick(object sender, RoutedEventArgs e) {
            if (!(sender is Button button) || !(button.DataContext is InstalledApplicationViewModel application)) {
                return;
            }

            if (!ViewModel.ToggleAutoScanCommand.CanExecute(application)) {
                return;
            }
            ViewModel.ToggleAutoScanCommand.Execute(application);
        }

        /// <summary>
        /// Only defers to the base implementation.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
            base.OnRenderSizeChanged(sizeInfo);
        }

        private void Popup_Loaded(object sender, RoutedEventArgs e) {
            if (!(sender is Popup popup)) {
                return;
            }
            // Half the popup's width minus 18; a popup 100 wide gets an offset of 32.
            popup.HorizontalOffset = popup.ActualWidth / 2 - 18;
        }

        private void Popup_Opened(object sender, EventArgs e) {
            if (!(sender is Popup popup)) {
                return;
            }
            // Uses the child StackPanel's width instead of the popup's; with no StackPanel child
            // the width counts as 0, giving -9.
            double offset = ((popup.Child as StackPanel)?.ActualWidth ?? 0) / 2 - 9;
            popup.HorizontalOffset = offset;
        }
    }
}
