/*
 * TextBox whose template may supply a search button and a clear button, both found in
 * OnApplyTemplate. Clicking search raises OnSearch. Clicking clear empties the text and also
 * raises OnSearch, so listeners rerun with an empty query. The clear button stays collapsed while
 * the box is empty, tracked through TextChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CyneRix.Controls.UiElements;

public class SearchBox : TextBox
{
    public static readonly DependencyProperty SearchCommandProperty =
        DependencyProperty.Register(nameof(SearchCommand), typeof(ICommand), typeof(SearchBox));

    public static readonly DependencyProperty WatermarkProperty =
        DependencyProperty.Register(nameof(Watermark), typeof(string), typeof(SearchBox));

    public static readonly DependencyProperty WatermarkForegroundProperty =
        DependencyProperty.Register(nameof(WatermarkForeground), typeof(Brush), typeof(SearchBox));

    public static readonly DependencyProperty CornerRadiusProperty =
        DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(SearchBox));

    private Button searchButton;
    private Button clearButton;

    public ICommand SearchCommand
    {
        get => (ICommand)GetValue(SearchCommandProperty);
        set => SetValue(SearchCommandProperty, value);
    }

    public string Watermark
    {
        get => (string)GetValue(WatermarkProperty);
        set => SetValue(WatermarkProperty, value);
    }

    public Brush WatermarkForeground
    {
        get => (Brush)GetValue(WatermarkForegroundProperty);
        set => SetValue(WatermarkForegroundProperty, value);
    }

    public CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    public event EventHandler<EventArgs> OnSearch;

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        
        // Parts are optional, and a missing part is null and skipped. However, a part with this
        // name that is not a Button makes the cast throw.
        searchButton = (Button)GetTemplateChild("PART_SearchButton");

        if (searchButton != null)
            searchButton.Click += SearchButton_Click;

        clearButton = (Button)GetTemplateChild("PART_ClearButton");

        if (clearButton != null)
        {
            clearButton.Click += ClearButton_Click;
            // The button starts shown only when Text already holds a value.
            clearButton.Visibility = Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        TextChanged += OnTextChanged;
    }

    private void OnTextChanged(object sender, TextChangedEventArgs e)
    {
        if (clearButton == null)
            return;

        // For example, typing "a" shows the button and deleting that character collapses it again.
        clearButton.Visibility = Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    private void ClearButton_Click(object sender, RoutedEventArgs e)
    {
        // This assignment fires TextChanged, which collapses the clear button before OnSearch
        // runs.
        Text = string.Empty;
        OnSearch?.Invoke(this, EventArgs.Empty);
    }

    private void SearchButton_Click(object sender, RoutedEventArgs e)
    {
        OnSearch?.Invoke(this, EventArgs.Empty);
    }
}
