/*
 * Code-behind for the library tab that forwards filter changes, install clicks and column sorting
 * to its LibraryApplicationTabViewModel. Header clicks are handled here instead of by the
 * DataGrid: the view cycles the column's direction and asks the view model to sort. When the view
 * model changes SortDirection, every sortable column header is updated to match.
 */
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.ViewModels;
using CyneRix.ClientApp.ViewModels.ApplicationViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CyneRix.ClientApp.Views {

    public partial class LibraryApplicationTabView : UserControl {

        private LibraryApplicationTabViewModel ViewModel => DataContext as LibraryApplicationTabViewModel;

        public LibraryApplicationTabView() {
            InitializeComponent();
            // The DataContext must already be a LibraryApplicationTabViewModel right after
            // InitializeComponent, or this subscription fails.
            ViewModel.PropertyChanged += (sender, e) => {
                if (!string.Equals(e.PropertyName, "SortDirection")) {
                    return;
                }

                // Sets the same direction on every sortable column, so the headers follow the view
                // model rather than the clicked column alone.
                foreach (DataGridColumn column in Grid.Columns) {
                    if (column.CanUserSort) {
                        column.SortDirection = ViewModel.SortDirection;
                    }
                }
            };
        }

        private void OnFiltersChanged(object sender, EventArgs e) {
            ViewModel.FilterCommand.Execute(null);
        }

        private void OnInstallClick(object sender, RoutedEventArgs e) {
            if (!(sender is Button button) || !(button.DataContext is LibraryApplicationViewModel application)) {
                return;
            }

            // Only rows whose status is NotInstalled can start an install from this button.
            if (application.Status != InstallationStatus.NotInstalled) {
                return;
            }

            if (ViewModel.InstallCommand.CanExecute(application)) {
                ViewModel.InstallCommand.Execute(application);
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Case-insensitive check for the LayoutMode and IsGroupByCategory property names.
        /// </summary>
        private bool NeedToInvalidateSorting(string changedProperty) {
            return string.Equals(changedProperty, "LayoutMode", StringComparison.OrdinalIgnoreCase)
                || string.Equals(changedProperty, "IsGroupByCategory", StringComparison.OrdinalIgnoreCase);
        }

        private void OnGridSorting(object sender, DataGridSortingEventArgs e) {
            // Marks the event handled so the DataGrid does not apply its own sort.
            e.Handled = true;
            DataGridColumn column = e.Column;
            if (!column.CanUserSort) {
                return;
            }

            // Cycles none to Ascending to Descending and back to none; a Descending column falls
            // through and gets null.
            ListSortDirection? direction = null;
            if (!column.SortDirection.HasValue) {
                direction = ListSortDirection.Ascending;
            } else if (column.SortDirection == ListSortDirection.Ascending) {
                direction = ListSortDirection.Descending;
            }

            column.SortDirection = direction;
            // Passes the new direction, including null for no sort, to the view model.
            ViewModel.Sort(direction);
        }
    }
}
