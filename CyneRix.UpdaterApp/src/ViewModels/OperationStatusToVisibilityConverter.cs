/*
 * Maps an OperationStatus to Visible when it equals the status named in the converter parameter
 * and to Collapsed otherwise. This lets one view model property toggle several panels.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CyneRix.UpdaterApp.ViewModels
{
    public class OperationStatusToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both sides are parsed from their string form. For example, value Downloading with
            // parameter "Downloading" gives Visible, and with parameter "Updating" gives
            // Collapsed. If either parse fails, the value is returned unchanged.
            if (Enum.TryParse(value?.ToString(), out OperationStatus status) &&
                Enum.TryParse(parameter?.ToString(), out OperationStatus check))
            {
                return status == check ? Visibility.Visible : Visibility.Collapsed;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
