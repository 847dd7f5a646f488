/*
 * Turns the height of a context menu that is centred on its button into the vertical offset that
 * moves the menu just below the button: half the menu height plus half the button height, which
 * comes as the converter parameter. For example, a 100-pixel menu on a 30-pixel button gets 65.
 */
using System.Globalization;
using System.Windows.Data;

namespace CyneRix.ClientApp.Xaml.Converters;

public class HeightToOffsetConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return (double)value / 2 + (double)parameter / 2;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
