/*
 * Extends ComboBox with a dropdown panel that splits a list of FilterOption items into a
 * single-choice type list and a multi-choice category list, with a master checkbox that mirrors
 * and drives the categories. Opening the panel clones every option into a snapshot. Apply, Clear
 * and closing the panel compare the live options with that snapshot and raise FiltersChanged only
 * when something differs. The summary text, tooltip and HasAppliedFilters are then recomputed.
 * While the panel is open, a transparent overlay added to the window's root Grid and a
 * window-level Tab handler close the panel, and both are removed on close.
 */
using CyneRix.ClientApp.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace CyneRix.ClientApp.Controls;

/// <summary>
/// Represents the AdvancedFilterComboBox control to advanced filtering.
/// </summary>
[SuppressMessage("Usage", "CA1816:Dispose methods should call SuppressFinalize", Justification = "<Ожидание>")]
public class AdvancedFilterComboBox: ComboBox
{
    /// <summary>
    /// Copy of Options taken when the popup opens and emptied when it closes; it is the baseline
    /// that ApplyFilters compares against.
    /// </summary>
    private IEnumerable<FilterOption> snapshot = [];

    /// <summary>
    /// Equality used to compare live options with the snapshot; elements must not be null because
    /// both arguments are dereferenced.
    /// </summary>
    private class FilterEqualityComparer : IEqualityComparer<FilterOption>
    {
        /// <summary>
        /// Returns a new comparer on every access; it holds no state, so every instance compares
        /// the same way.
        /// </summary>
        public static FilterEqualityComparer Instance => new();

        public bool Equals(FilterOption? x, FilterOption? y)
        {
            // Only Option text, IsActive and Type count, so other fields that differ from the
            // clone are not seen as a filter change.
            return string.Equals(x!.Option, y!.Option) && x.IsActive == y.IsActive && x.Type == y.Type;
        }

        public int GetHashCode([DisallowNull] FilterOption obj)
        {
            // Hashes the same three fields as Equals, so equal options always get equal hashes.
            return HashCode.Combine(obj.Option, obj.IsActive, obj.Type);
        }
    }

    #region Properties

#pragma warning disable CS1591 // Отсутствует комментарий XML для открытого видимого типа или члена

    /// <summary>
    /// Defaults to null; every new value is split into the two lists by OnOptionsChanged.
    /// </summary>
    public static readonly DependencyProperty OptionsProperty = DependencyProperty.Register(
        "Options",
        typeof(IEnumerable<FilterOption>),
        typeof(AdvancedFilterComboBox), new PropertyMetadata(null, OnOptionsChanged));

    /// <summary>
    /// Gets or sets the elements of filter.
    /// </summary>
    public IEnumerable<FilterOption> Options
    {
        get { return (IEnumerable<FilterOption>)GetValue(OptionsProperty); }
        set { SetValue(OptionsProperty, value); }
    }

    #region SingleSelectionItemTemplate
    public static readonly DependencyProperty SingleSelectionItemTemplateProperty = DependencyProperty.Register(
        nameof(SingleSelectionItemTemplate),
        typeof(DataTemplate),
        typeof(AdvancedFilterComboBox));

    /// <summary>
    /// Gets or sets the DataTemplate used by SingleSelectionListBox.
    /// </summary>
    public DataTemplate SingleSelectionItemTemplate
    {
        get { return (DataTemplate)GetValue(SingleSelectionItemTemplateProperty); }
        set { SetValue(SingleSelectionItemTemplateProperty, value); }
    }
    #endregion

    #region MultiSelectionItemTemplateProperty
    public static readonly DependencyProperty MultiSelectionItemTemplateProperty = DependencyProperty.Register(
        nameof(MultiSelectionItemTemplate),
        typeof(DataTemplate),
        typeof(AdvancedFilterComboBox));

    /// <summary>
    /// Gets or sets the DataTemplate used by MultiSelectionListBox.
    /// </summary>
    public DataTemplate MultiSelectionItemTemplate
    {
        get { return (DataTemplate)GetValue(MultiSelectionItemTemplateProperty); }
        set { SetValue(MultiSelectionItemTemplateProperty, value); }
    }
    #endregion

    #region FiltersDescriptionProperty
    public static readonly DependencyProperty FiltersDescriptionProperty = DependencyProperty.Register(
        nameof(FiltersDescription),
        typeof(string),
        typeof(AdvancedFilterComboBox));

    /// <summary>
    /// Gets or sets the current filters option description.
    /// </summary>
    public string FiltersDescription
    {
        get { return (string)GetValue(FiltersDescriptionProperty); }
        set { SetValue(FiltersDescriptionProperty, value); }
    }
    #endregion

    #region HasAppliedFiltersProperty
    public static readonly DependencyProperty HasAppliedFiltersProperty = DependencyProperty.Register(
        nameof(HasAppliedFilters),
        typeof(bool),
        typeof(AdvancedFilterComboBox));

    /// <summary>
    /// Gets or sets a value indicating whether at least one filter is applied.
    /// </summary>
    public bool HasAppliedFilters
    {
        get { return (bool)GetValue(HasAppliedFiltersProperty); }
        set { SetValue(HasAppliedFiltersProperty, value); }
    }
    #endregion

    #region PrimaryListHeaderProperty
    public static readonly DependencyProperty PrimaryListHeaderProperty = DependencyProperty.Register(
        nameof(PrimaryListHeader),
        typeof(string),
        typeof(AdvancedFilterComboBox));

    /// <summary>
    /// Gets or sets a text to display in primary list header. By default is an empty string.
    /// </summary>
    public string PrimaryListHeader
    {
        get { return (string)GetValue(PrimaryListHeaderProperty); }
        set { SetValue(PrimaryListHeaderProperty, value); }
    }
    #endregion

    #region CategoryListHeaderProperty
    public static readonly DependencyProperty CategoryListHeaderProperty = DependencyProperty.Register(
        nameof(CategoryListHeader),
        typeof(string),
        typeof(AdvancedFilterComboBox));

    /// <summary>
    /// Gets or sets a text to display in category list header. By default is an empty string.
    /// </summary>
    public string CategoryListHeader
    {
        get { return (string)GetValue(CategoryListHeaderProperty); }
        set { SetValue(CategoryListHeaderProperty, value); }
    }
    #endregion

    #region ShowMainCategorySelectorProperty
    /// <summary>
    /// Nullable on purpose: CheckHasAppliedFilters treats null the same as true.
    /// </summary>
    public static readonly DependencyProperty ShowMainCategorySelectorProperty = DependencyProperty.Register(
        nameof(ShowMainCategorySelector),
        typeof(bool?),
        typeof(AdvancedFilterComboBox));

    /// <summary>
    /// Gets or sets a value indicating whether display or not the main category selector.
    /// </summary>
    public bool? ShowMainCategorySelector
    {
        get { return (bool?)GetValue(ShowMainCategorySelectorProperty); }
        set { SetValue(ShowMainCategorySelectorProperty, value); }
    }
    #endregion

    #region SelectCategoriesWhenClearProperty
    public static readonly DependencyProperty SelectCategoriesWhenClearProperty = DependencyProperty.Register(
        nameof(SelectCategoriesWhenClear),
        typeof(bool),
        typeof(AdvancedFilterComboBox));

    /// <summary>
    /// Gets or sets a value indicating whether to select all categories when clear filters is clicked.
    /// </summary>
    public bool SelectCategoriesWhenClear
    {
        get { return (bool)GetValue(SelectCategoriesWhenClearProperty); }
        set { SetValue(SelectCategoriesWhenClearProperty, value); }
    }
    #endregion

    #region ShowOnlySelectedItemDescription
    public static readonly DependencyProperty ShowOnlySelectedItemDescriptionProperty = DependencyProperty.Register(
        nameof(ShowOnlySelectedItemDescription),
        typeof(bool),
        typeof(AdvancedFilterComboBox));

    /// <summary>
    /// Gets or sets a value indicating whether to Show Only Selected Item Description.
    /// </summary>
    public bool ShowOnlySelectedItemDescription
    {
        get { return (bool)GetValue(ShowOnlySelectedItemDescriptionProperty); }
        set { SetValue(ShowOnlySelectedItemDescriptionProperty, value); }
    }
    #endregion

    #region HorizontalPopupOffsetProperty
    public static readonly DependencyProperty HorizontalPopupOffsetProperty = DependencyProperty.Register(
        nameof(HorizontalPopupOffset),
        typeof(double),
        typeof(AdvancedFilterComboBox));

    /// <summary>
    /// Gets or sets a horizontal offset of the Popup panel that contains the list of options.
    /// </summary>
    public double HorizontalPopupOffset
    {
        get { return (double)GetValue(HorizontalPopupOffsetProperty); }
        set { SetValue(HorizontalPopupOffsetProperty, value); }
    }
    #endregion

    #region MaxCategoriesListHeightProperty

    /// <summary>
    /// The int default is 0, which UpdateSizeForCategoryListBox ignores, so the template's own
    /// height applies until a positive value is set.
    /// </summary>
    public static readonly DependencyProperty MaxCategoriesListHeightProperty = DependencyProperty.Register(
        nameof(MaxCategoriesListHeight),
        typeof(int),
        typeof(AdvancedFilterComboBox),
        new UIPropertyMetadata(OnMaxHeightPropertyChanged));

    /// <summary>
    /// May run before the template is applied; the list box is still null then, so the call does
    /// nothing and OnApplyTemplate reapplies the value later.
    /// </summary>
    private static void OnMaxHeightPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        var ctrl = (AdvancedFilterComboBox)sender;

        var newValue = (int)args.NewValue;

        ctrl.UpdateSizeForCategoryListBox(newValue);
    }

    /// <summary>
    /// Sets the maximum height of category listbox. 
    /// </summary>
    public int MaxCategoriesListHeight
    {
        get { return (int)GetValue(MaxCategoriesListHeightProperty); }
        set { SetValue(MaxCategoriesListHeightProperty, value); }
    }
    #endregion

#pragma warning restore CS1591 // Отсутствует комментарий XML для открытого видимого типа или члена

    /// <summary>
    /// The "as" cast turns any sequence that is not IEnumerable&lt;FilterOption&gt; into null,
    /// which LoadItems ignores, leaving the previous lists on screen.
    /// </summary>
    private static void OnOptionsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        var ctrl = (AdvancedFilterComboBox)sender;

        var newItemSource = args.NewValue as IEnumerable<FilterOption>;

        ctrl.LoadItems(newItemSource);
    }
    #endregion

    /// <summary>
    /// Tag that marks the overlay Grid so RemovePopupOverlay can find it among the window's
    /// children.
    /// </summary>
    private const string OverlayKey = "OVERLAY";
    private ListBox? primaryListBox;
    private ListBox? secondaryListBox;
    private ToggleButton? toggle;
    private Popup? popup;
    private CheckBox? categoryCheckBox;
    private Button? clearFiltersButton;
    private Button? applyFiltersButton;
    /// <summary>
    /// Reset when the popup opens and set only when ApplyFilters detects a change; if it is still
    /// false on close, the close handler applies once more, so closing by an outside click or Tab
    /// also commits edits.
    /// </summary>
    private bool areFiltersApplied;

    /// <summary>
    /// Occurs when the selected filter options change.
    /// </summary>
    public event EventHandler? FiltersChanged;

    /// <inheritdoc/>
    public override void OnApplyTemplate()
    {
        // Every PART_ name below must exist in the template with the given type, because each
        // result is used at once without a null check.
        base.OnApplyTemplate();

        primaryListBox = (ListBox)GetTemplateChild("PART_SingleSelectionList")!;
        // Item templates are read only here; later changes to the template properties take effect
        // only when the template is applied again.
        primaryListBox.ItemTemplate = SingleSelectionItemTemplate;

        secondaryListBox = (ListBox)GetTemplateChild("PART_MultiSelectionList")!;
        secondaryListBox.ItemTemplate = MultiSelectionItemTemplate;

        categoryCheckBox = (CheckBox)GetTemplateChild("PART_MainMultiCheckbox")!;
        // Checking or unchecking the master box sets every category to match; no Indeterminate
        // handler is attached, so UpdateState is only ever called with true or false.
        categoryCheckBox.Checked += (s, e) =>
        {
            UpdateState(true);
        };
        categoryCheckBox.Unchecked += (s, e) =>
        {
            UpdateState(false);
        };

        secondaryListBox.SelectionChanged += OnMultiSelectionListBoxSelectionChanged;

        toggle = (ToggleButton)GetTemplateChild("PART_Toggle")!;
        toggle.Loaded += OnToggleLoaded;

        popup = (Popup)GetTemplateChild("PART_Popup")!;
        popup.Opened += OnPopupOpened;
        popup.Closed += OnPopupClosed;

        clearFiltersButton = (Button)GetTemplateChild("PART_ClearFiltersButton")!;
        clearFiltersButton.Click += (s, e) =>
        {
            ApplyFilters(true);
        };

        applyFiltersButton = (Button)GetTemplateChild("PART_ApplyFiltersButton")!;
        applyFiltersButton.Click += (s, e) => ApplyFilters();

        // Options may have been set before the list boxes existed, so the items are loaded again
        // now that the parts are available.
        LoadItems(Options);
        UpdateSizeForCategoryListBox(MaxCategoriesListHeight);
    }

    /// <summary>
    /// Order matters: ApplyFilters needs the snapshot, so the snapshot is cleared only after
    /// everything else has run.
    /// </summary>
    private void OnPopupClosed(object? sender, EventArgs e)
    {
        if (!areFiltersApplied)
        {
            ApplyFilters();
        }

        FormatFiltersDescription();

        UnSubscribeFromFocusMoveEvents();

        RemovePopupOverlay();

        ResetFilterSnapshot();
    }

    /// <summary>
    /// Zero or negative heights are ignored, so the default of 0 never collapses the category list.
    /// </summary>
    private void UpdateSizeForCategoryListBox(int height)
    {
        if (secondaryListBox is null || height <= 0)
            return;

        secondaryListBox.MaxHeight = height;
        secondaryListBox.InvalidateVisual();
    }

    private void OnPopupOpened(object? sender, EventArgs e)
    {
        // The summary tooltip is hidden while the panel is open and set again by
        // FormatFiltersDescription after it closes.
        areFiltersApplied = false;
        ToolTip = null;

        SubscribeToFocusMoveEvents();

        AddPopupOverlay();

        // The snapshot is taken last, after the overlay is in place, and records option states at
        // the moment the panel became visible.
        MakeFilterSnapshot();
    }

    /// <summary>
    /// Tab closes the panel but leaves the key unhandled, so focus still moves on as usual.
    /// </summary>
    private void OnMainWindowPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Tab)
        {
            popup!.IsOpen = false;
        }
    }

    /// <summary>
    /// Sets the master checkbox to checked when every category is active, unchecked when none is,
    /// and indeterminate otherwise; for example, 2 of 3 active gives null.
    /// </summary>
    private void UpdateMainCheckBoxState()
    {
        if (categoryCheckBox is null)
            return;

        var items = secondaryListBox!.Items.OfType<FilterOption>().ToList();

        if (items is null)
        {
            categoryCheckBox.IsChecked = null;
            return;
        }

        // All() is true for an empty list, so with no categories the box shows checked.
        if (items.All(a => a.IsActive == true))
        {
            categoryCheckBox.IsChecked = true;
            return;
        }

        if (items.All(a => a.IsActive == false))
        {
            categoryCheckBox.IsChecked = false;
            return;
        }

        categoryCheckBox.IsChecked = null;
    }

    /// <summary>
    /// SelectionChanged is detached while items are changed in bulk, so any selection events raised
    /// by the loop do not re-evaluate the master checkbox partway through.
    /// </summary>
    private void UpdateState(bool? state)
    {
        var items = secondaryListBox!.Items.OfType<FilterOption>();

        secondaryListBox.SelectionChanged -= OnMultiSelectionListBoxSelectionChanged;

        foreach (var item in items)
        {
            item.IsActive = state!.Value;
        }

        secondaryListBox.SelectionChanged += OnMultiSelectionListBoxSelectionChanged;
    }

    private void OnMultiSelectionListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        UpdateMainCheckBoxState();
    }

    /// <summary>
    /// The handler detaches itself, so the window's move and resize handlers are attached only once
    /// even if the toggle loads again.
    /// </summary>
    private void OnToggleLoaded(object sender, RoutedEventArgs e)
    {
        toggle!.Loaded -= OnToggleLoaded;

        // GetWindow can return null if the toggle is not hosted in a Window; then no repositioning
        // handlers are attached.
        var window = Window.GetWindow(toggle);

        if (window != null)
        {
            window.LocationChanged += OnWindowLocationChanged;
            window.SizeChanged += OnWindowSizeChanged;
        }
    }

    private void LoadItems(IEnumerable<FilterOption>? options)
    {
        if (options is null || secondaryListBox is null || primaryListBox is null)
            return;

        // Where is lazy, so each list shows a live filtered view of Options; options of any other
        // Type appear in neither list.
        var primaryOptions = options.Where(o => o.Type == FilterType.Type);
        var secondaryOptions = options.Where(o => o.Type == FilterType.Category);

        primaryListBox.ItemsSource = primaryOptions;
        secondaryListBox.ItemsSource = secondaryOptions;

        UpdateMainCheckBoxState();
        FormatFiltersDescription();
    }

    /// <summary>
    /// Shared by Apply (clear false) and Clear (clear true); both raise FiltersChanged only when
    /// options differ from the snapshot, and then close the panel.
    /// </summary>
    private void ApplyFilters(bool clear = false)
    {
        if (clear)
        {
            // Clear makes the first type option active; setting the master checkbox then fires
            // Checked or Unchecked, which sets all categories to match.
            var primaryOption = primaryListBox!.Items.OfType<FilterOption>().FirstOrDefault();

            if (primaryOption != null)
            {
                primaryOption.IsActive = true;
            }

            if (SelectCategoriesWhenClear)
            {
                categoryCheckBox!.IsChecked = true;
            }
            else
            {
                categoryCheckBox!.IsChecked = false;
            }
        }

        // Comparison is by order as well as content. Example: if a category goes from inactive to
        // active, IsActive differs and the event fires; if it is toggled and then toggled back,
        // the sequences match and nothing is raised.
        var hasFilterChanges = !Options.SequenceEqual(snapshot, FilterEqualityComparer.Instance);

        if (hasFilterChanges)
        {
            FormatFiltersDescription();
            CheckHasAppliedFilters();

            FiltersChanged?.Invoke(this, EventArgs.Empty);

            areFiltersApplied = true;
        }

        // Closing only now triggers OnPopupClosed, which updates the description, removes the
        // overlay and clears the snapshot, so the comparison above still sees the snapshot.
        popup!.IsOpen = false;
    }

    /// <summary>
    /// Requires at least one type option, since the first one is dereferenced without a check.
    /// </summary>
    private void CheckHasAppliedFilters()
    {
        var primaryOption = primaryListBox!.Items.OfType<FilterOption>().FirstOrDefault();

        if (ShowMainCategorySelector == true || ShowMainCategorySelector is null)
        {
            // With the selector shown, the default is the first type active plus all categories
            // checked; anything else counts as filtered. For example, 2 of 3 categories leaves the
            // box indeterminate, so the result is true.
            HasAppliedFilters = primaryOption!.IsActive != true || categoryCheckBox!.IsChecked != true;
        }
        else
        {
            // Without the selector, the result is true when the first type is inactive or any
            // category is active.
            HasAppliedFilters = 
                primaryOption!.IsActive == false || (secondaryListBox!.Items.OfType<FilterOption>()?.Any(x => x.IsActive == true) ?? false);
        }
    }

    /// <summary>
    /// Builds a summary such as "Games, 2 of 5", where "Games" is the active type's text, and a
    /// tooltip that lists the type and each active category on its own line.
    /// </summary>
    private void FormatFiltersDescription()
    {
        var primaryItem = primaryListBox?.Items?.OfType<FilterOption>()?.FirstOrDefault(o => o.IsActive == true);
        var filters = secondaryListBox?.Items?.OfType<FilterOption>();

        // With no active type option, this returns early and keeps the previous text and tooltip.
        if (primaryItem is null || filters is null)
            return;

        // The chained assignment sets both the tooltip and the description to the type's text
        // alone.
        if (ShowOnlySelectedItemDescription)
            ToolTip = FiltersDescription = primaryItem.Option;
        else
        {
            var selectedFilters = filters.Where(co => co.IsActive == true);

            FiltersDescription = $"{primaryItem.Option}, {selectedFilters.Count()} of {filters.Count()}";

            ToolTip = $"App Type:\n- {primaryItem.Option}\n\nApp Category:\n{string.Join("\n", selectedFilters.Select(ac => $" - {ac.Option}"))}";
        }

        // The same summary becomes the automation name, so screen readers announce the current
        // filters.
        AutomationProperties.SetName(this, FiltersDescription);
    }

    private void MakeFilterSnapshot()
    {
        // Options are changed in place by the lists, so clones are needed to keep their old
        // IsActive values for comparison.
        snapshot = Options.Select(filter => (FilterOption) filter.Clone()).ToList();
    }

    private void ResetFilterSnapshot()
    {
        snapshot = [];
    }

    /// <summary>
    /// The control must be hosted in a Window; otherwise GetWindow returns null and the
    /// subscription throws.
    /// </summary>
    private void SubscribeToFocusMoveEvents()
    {
        var win = Window.GetWindow(toggle!);
        win.PreviewKeyDown += OnMainWindowPreviewKeyDown;
    }

    private void UnSubscribeFromFocusMoveEvents()
    {
        var win = Window.GetWindow(toggle!);
        win.PreviewKeyDown -= OnMainWindowPreviewKeyDown;
    }

    /// <summary>
    /// Covers the window's root Grid with a transparent, focusable Grid, so a click or a focus move
    /// outside the panel lands on it and closes the popup; nothing is added when the window content
    /// is not a Grid.
    /// </summary>
    private void AddPopupOverlay()
    {
        var win = Window.GetWindow(toggle!);

        if (win.Content is Grid grid)
        {
            // The overlay is sized to the grid's current ActualHeight and ActualWidth and does not
            // follow later resizes.
            var overlay = new Grid()
            {
                Tag = OverlayKey,
                Height = grid.ActualHeight,
                Width = grid.ActualWidth,
                Background = Brushes.Transparent,
                Opacity = 0.7,
                Focusable = true
            };

            overlay.MouseDown += (s, e) =>
            {
                popup!.IsOpen = false;
            };

            overlay.GotFocus += (s, e) =>
            {
                popup!.IsOpen = false;
            };

            // The overlay gets int.MaxValue - 1 so the popup and toggle, set to int.MaxValue, stay
            // above it and remain clickable.
            Panel.SetZIndex(overlay, int.MaxValue - 1);
            Panel.SetZIndex(popup, int.MaxValue);
            Panel.SetZIndex(toggle, int.MaxValue);

            grid.Children.Add(overlay);
        }
    }

    private void RemovePopupOverlay()
    {
        var win = Window.GetWindow(toggle!);

        if (win.Content is not Grid grid)
            return;

        // Only the first Grid carrying the overlay tag is removed.
        var overlay = grid.Children.OfType<Grid>().FirstOrDefault(g => string.Equals(OverlayKey, g.Tag?.ToString()));

        if (overlay != null)
        {
            grid.Children.Remove(overlay);
        }
    }

    private void OnWindowSizeChanged(object sender, SizeChangedEventArgs args)
    {
        // Otherwise the popup doesn't move with the main form when resizing.
        var temp = popup!.HorizontalOffset;
        // The offset ends up unchanged; two assignments are needed because setting the same value
        // again would not count as a change.
        popup.HorizontalOffset = temp + 1;
        popup.HorizontalOffset = temp;
    }

    private void OnWindowLocationChanged(object? sender, EventArgs args)
    {
        // Otherwise the popup doesn't move with the main form.
        var temp = popup!.HorizontalOffset;
        // Same nudge as on resize: moving the offset away and back makes the popup recompute its
        // position when the window moves.
        popup.HorizontalOffset = temp + 1;
        popup.HorizontalOffset = temp;
    }
}
