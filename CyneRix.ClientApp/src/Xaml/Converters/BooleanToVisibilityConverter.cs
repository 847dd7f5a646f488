/*
 * Turns a nullable flag into Visibility: true gives Visible, and false or null gives Collapsed. A
 * true parameter reverses this, while ConvertBack reports only whether the value is Visible.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CyneRix.ClientApp.Xaml.Converters;

public class BooleanToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The parameter may be a bool or a string such as "True". Any other parameter, including
        // unparsable text, means no reversal.
        bool? flipVisibility = null;

        if (parameter is bool b)
        {
            flipVisibility = b;
        }
        else if (parameter is string param && bool.TryParse(param, out var boolean))
        {
            flipVisibility = boolean;
        }

        // Example: value true with parameter "true" gives Collapsed, and value null with the same
        // parameter gives Visible.
        return ((bool?)value).GetValueOrDefault() ? flipVisibility is true ? Visibility.Collapsed : Visibility.Visible : flipVisibility is true ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is Visibility visibility)
        {
            return visibility == Visibility.Visible;
        }

        return false;
    }
}
