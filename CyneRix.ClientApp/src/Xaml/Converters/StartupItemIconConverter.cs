/*
 * Supplies the icon for a startup entry. If the entry's file exists, the icon associated with that
 * file is extracted and turned into a WPF bitmap. If the file is missing or extraction throws, a
 * bundled picture is returned, with separate ones for services, tasks and other entries. A value
 * that is not a startup entry yields null.
 */
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Globalization;
using System.Windows.Data;

namespace CyneRix.ClientApp.Xaml.Converters;

public class StartupItemIconConverter : IValueConverter
{
    private const string Placeholder = "pack://application:,,,/Assets/Placeholders/installer.png";
    private const string Service = "pack://application:,,,/Assets/Placeholders/service.png";
    private const string Task = "pack://application:,,,/Assets/Placeholders/task.png";

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not CyneRix.ClientApp.Models.StartupObjectViewModel vm)
        {
            return null;
        }

        // Any exception while checking the file or extracting its icon is caught, so a failing
        // path shows the placeholder rather than surfacing an error to the binding.
        try
        {
            if (!File.Exists(vm.File))
            {
                return GetPlaceHolder(vm);
            }

            return GetFromExecutable(vm.File);
        }
        catch
        {
            return GetPlaceHolder(vm);
        }
    }

    /// <summary>
    /// Service and Task entries get their own pictures, and every other type shares the installer
    /// picture.
    /// </summary>
    private static BitmapImage GetPlaceHolder(Models.StartupObjectViewModel vm)
    {
        return vm.Type switch
        {
            Core.Models.StartupObjectType.Service => GetBitmapImage(Service),
            Core.Models.StartupObjectType.Task => GetBitmapImage(Task),
            _ => GetBitmapImage(Placeholder)
        };
    }

    private static BitmapImage GetBitmapImage(string url)
    {
        var image = new BitmapImage();

        image.BeginInit();
        // Each call builds a new image from the pack URI, ignoring the embedded color profile and
        // any cached copy of the same URI.
        image.CacheOption = BitmapCacheOption.None;
        image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile | BitmapCreateOptions.IgnoreImageCache;
        image.UriSource = new Uri(url, UriKind.Absolute);
        image.EndInit();

        return image;
    }

    private static BitmapSource GetFromExecutable(string executable)
    {
        using var icon = Icon.ExtractAssociatedIcon(executable);
        // The region copied from the icon handle starts at the top-left corner and spans the
        // icon's full width and height.
        var sourceRect = new Int32Rect
        {
            Height = icon.Height,
            Width = icon.Width
        };

        if (icon is not null)
        {
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle,
                sourceRect,
                BitmapSizeOptions.FromEmptyOptions());
        }

        throw new Exception("Failed to load image");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
