/*
 * Relays user actions on a list screen to the StartupViewModel expected in DataContext, through
 * its commands and Sort method. It also keeps the header check box in line with
 * IsAllItemsSelected. On every render size change it places the search box, filter box and command
 * bar containers for one of three width bands. It takes over DataGrid column sorting so the view
 * model receives each new direction, including a cleared one. Ctrl+F moves keyboard focus to the
 * search box.
 */
using System.ComponentModel;
using CyneRix.ClientApp.ViewModels;
using CyneRix.ClientApp.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyneRix.Controls.UiElements;
using Prism.Commands;

namespace CyneRix.ClientApp.Views;

/// <summary>
/// Interaction logic for StartupView.xaml
/// </summary>
public partial class StartupView : UserControl
{
    public StartupView()
    {
        InitializeComponent();

        // Setup actions
        InputBindings.Add(new KeyBinding(new DelegateCommand(() => SearchBox.Focus()), new KeyGesture(Key.F, ModifierKeys.Control)));
        // ViewModel is read right after InitializeComponent, so DataContext must already be a
        // StartupViewModel here; otherwise this subscription throws a NullReferenceException.
        ViewModel.PropertyChanged += (_, e) =>
        {
            // Setting IsChecked raises the check box's Checked or Unchecked event only when the
            // value actually changes.
            if (string.Equals(e.PropertyName, nameof(ViewModel.IsAllItemsSelected)))
                HeaderCheckBox.IsChecked = ViewModel.IsAllItemsSelected;
        };
    }

    /// <summary>
    /// Yields null when DataContext is absent or of another type, and every caller dereferences it
    /// directly.
    /// </summary>
    private StartupViewModel ViewModel => DataContext as StartupViewModel;

    private void OnCategorySelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is not ComboBox comboBox) return;
        // Closes the drop-down once a selection is made so the list does not stay open after
        // picking.
        comboBox.IsDropDownOpen = false;
    }

    private void OnFiltersChanged(object sender, EventArgs e)
    {
        ViewModel.FilterCommand.Execute(null);
    }

    /// <summary>
    /// Three layouts by width. Below 1100 the command bar sits in row 1 spanning two columns and
    /// shows the alternate commands. From 1100 up to 1500 it keeps that placement but shows the
    /// regular commands. From 1500 on it moves to row 0, column 2, with a 180-wide filter box. A
    /// width of 1250, for example, takes the middle branch.
    /// </summary>
    private void ArrangeTopCommandBar(double currentWindowWidth)
    {
        if (currentWindowWidth < 1100)
        {
            SearchBox.Margin = new Thickness(-7, 0, 0, 10);
            FilterBox.Width = 206;
            TopCommandBarContainer.Margin = new Thickness(6, 0, 2, 10);
            CommandsContainer.Visibility = Visibility.Collapsed;
            AlternateCommandsContainer.Visibility = Visibility.Visible;
            Grid.SetRow(TopCommandBarContainer, 1);
            Grid.SetColumn(TopCommandBarContainer, 0);
            Grid.SetColumnSpan(TopCommandBarContainer, 2);
            Grid.SetColumnSpan(SearchBox, 2);
        }
        else if (currentWindowWidth >= 1100 && currentWindowWidth < 1500)
        {
            SearchBox.Margin = new Thickness(-7, 0, 0, 10);
            FilterBox.Width = 206;
            TopCommandBarContainer.Margin = new Thickness(6, 0, 2, 10);
            CommandsContainer.Visibility = Visibility.Visible;
            AlternateCommandsContainer.Visibility = Visibility.Collapsed;
            Grid.SetRow(TopCommandBarContainer, 1);
            Grid.SetColumn(TopCommandBarContainer, 0);
            Grid.SetColumnSpan(TopCommandBarContainer, 2);
            Grid.SetColumnSpan(SearchBox, 2);
        }
        else
        {
            // The search box narrows to one column here so the command bar can take column 2 of
            // row 0.
            SearchBox.Margin = new Thickness(0, -8, 10, 10);
            FilterBox.Width = 180;
            CommandsContainer.Visibility = Visibility.Visible;
            AlternateCommandsContainer.Visibility = Visibility.Collapsed;
            TopCommandBarContainer.Margin = new Thickness(20, 0, 0, 10);
            Grid.SetRow(TopCommandBarContainer, 0);
            Grid.SetColumnSpan(SearchBox, 1);
            Grid.SetColumn(TopCommandBarContainer, 2);
        }
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);
        // The control's own new rendered width, not the window's, selects the layout.
        ArrangeTopCommandBar(sizeInfo.NewSize.Width);
    }

    private void OnDataGridSorting(object sender, DataGridSortingEventArgs e)
    {
        // The user may have set CanUserSortColumns to false. Since this event is fired irrespective of that setting, check that the column is sortable.
        e.Handled = true;
        var column = e.Column;
            
        // Handled is already true, so returning here leaves the column unsorted instead of falling
        // back to the grid's own sorting.
        if (!column.CanUserSort) return;

        // Toggle the sort direction if the column is alredy sorted. 
        ListSortDirection? sortDirection = null;            
        var currentSortDirection = column.SortDirection;
        // The cycle is none, then Ascending, then Descending, then none again. A Descending column
        // matches neither branch and gets null, which clears its sort.
        if (currentSortDirection == null)
            sortDirection = ListSortDirection.Ascending;
        else if (currentSortDirection == ListSortDirection.Ascending)
            sortDirection = ListSortDirection.Descending;

        column.SortDirection = sortDirection;
        // Sort receives the column's SortMemberPath and the new direction, which is null on the
        // third click.
        ViewModel.Sort(column.SortMemberPath, sortDirection);
    }

    private void OnHeaderCheckBoxChecked(object sender, RoutedEventArgs e)
    {
        // Passes true as the command parameter; the unchecked handler below passes false.
        ViewModel.BatchSelectionUpdateCommand.Execute(true);
    }

    private void OnHeaderCheckBoxUnchecked(object sender, RoutedEventArgs e)
    {
        ViewModel.BatchSelectionUpdateCommand.Execute(false);
    }
}
