/*
 * A WPF control that shows an app icon in its PART_Image template part. It prefers the icon
 * associated with an executable and otherwise falls back to an image that is downloaded and kept
 * in a local cache folder. Changes to IconExecutable or IconUrl, and the template image's first
 * Loaded event, all go through LoadImage, which does nothing until the template has been applied.
 * The URL path checks the cache by a name made from the whole URL, then downloads the image and
 * writes it to the cache once the download completes, and shows a packaged placeholder when
 * nothing else works.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CyneRix.ClientApp.Controls;

/// <summary>
/// OnApplyTemplate casts this part directly, so every template for the control must supply an Image
/// with this name.
/// </summary>
[TemplatePart(Name = "PART_Image", Type = typeof(Image))]
public class CacheableImage : Control
{
    public static readonly DependencyProperty IconUrlProperty =
        DependencyProperty.Register(nameof(IconUrl), typeof(string), typeof(CacheableImage),
            new PropertyMetadata(null, OnIconUrlPropertyChanged));

    public static readonly DependencyProperty IconExecutableProperty =
        DependencyProperty.Register(nameof(IconExecutable), typeof(string), typeof(CacheableImage),
            new PropertyMetadata(null, OnIconExecutablePropertyChanged));

    private const string HomeUpdater = "Fabrikam Updater";

    private const string
        Placeholder = "pack://application:,,,/Assets/Placeholders/installer.png";

    private Image image;

    public string IconUrl
    {
        get => (string)GetValue(IconUrlProperty);
        set => SetValue(IconUrlProperty, value);
    }

    public string IconExecutable
    {
        get => (string)GetValue(IconExecutableProperty);
        set => SetValue(IconExecutableProperty, value);
    }

    private static void OnIconExecutablePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        if (sender is not CacheableImage image)
        {
            return;
        }

        // Values are compared as strings, so setting the same path again does not reload the icon.
        if (string.Equals(args.OldValue?.ToString(), args.NewValue?.ToString()))
        {
            return;
        }

        image.LoadImage();
    }


    private static void OnIconUrlPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        if (sender is not CacheableImage image)
        {
            return;
        }

        if (string.Equals(args.OldValue?.ToString(), args.NewValue?.ToString()))
        {
            return;
        }

        image.LoadImage();
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        image = (Image)GetTemplateChild("PART_Image");

        // Property changes made before the template exists are ignored by LoadImage, so this first
        // Loaded event is where the initial icon gets loaded.
        image.Loaded += OnImageLoaded;
    }


    private void OnImageLoaded(object sender, RoutedEventArgs e)
    {
        // Unhooked at once so the load runs only on the first Loaded event; later changes come
        // through the property callbacks.
        image.Loaded -= OnImageLoaded;
        LoadImage();
    }

    private void LoadImage()
    {
        if (image == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(IconUrl) && string.IsNullOrEmpty(IconExecutable))
        {
            image.Source = GetBitmapImage(Placeholder);
        }

        ImageSource imageSource;
        try
        {
            // Only the text before the first comma is used, trimmed; for example
            // "C:\Apps\tool.exe, 0" becomes "C:\Apps\tool.exe".
            var executable = IconExecutable?.Split(',')?.FirstOrDefault()?.Trim();

            if (!string.IsNullOrEmpty(executable))
            {
                imageSource = LoadFromExecutable(executable);
            }
            else
            {
                imageSource = LoadFromUrlOrCache(IconUrl);
            }
        }
        catch
        {
            // Any failure while extracting the executable's icon falls back to the URL and cache
            // path.
            imageSource = LoadFromUrlOrCache(IconUrl);
        }

        image.Source = imageSource;
    }

    private static BitmapSource LoadFromExecutable(string executable)
    {
        using var icon = System.Drawing.Icon.ExtractAssociatedIcon(executable);
        var rectangle = new Int32Rect
        {
            Height = icon.Height,
            Width = icon.Width
        };

        if (icon != null)
        {
            // The bitmap is built from the icon's handle at the icon's own width and height.
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, rectangle, BitmapSizeOptions.FromEmptyOptions());
        }

        throw new Exception("Failed to load image");
    }

    private static ImageSource LoadFromUrlOrCache(string url)
    {
        try
        {
            var cachedFile = GetCacheFile(url);
            if (File.Exists(cachedFile))
            {
                return GetBitmapImage(cachedFile);
            }

            if (!string.IsNullOrEmpty(url))
            {
                return GetBitmapImage(url, true);
            }

            return GetBitmapImage(Placeholder);
        }
        catch (Exception)
        {
            // A bad or relative URL throws in the Uri constructor and ends here with the
            // placeholder.
            return GetBitmapImage(Placeholder);
        }
    }

    private static BitmapImage GetBitmapImage(string url, bool saveToCache = false)
    {
        var bitmap = new BitmapImage();
        bitmap.BeginInit();
        bitmap.CacheOption = BitmapCacheOption.None;
        bitmap.CreateOptions = BitmapCreateOptions.IgnoreColorProfile | BitmapCreateOptions.IgnoreImageCache;
        // UriKind.Absolute means local cache paths work only because Path.Combine gives them a
        // rooted path.
        bitmap.UriSource = new Uri(url, UriKind.Absolute);
        if (saveToCache)
        {
            // DownloadCompleted fires only for remote sources, so cached files and the placeholder
            // are never written back to the cache.
            bitmap.DownloadCompleted += OnImageDownloaded;
        }

        bitmap.EndInit();
        return bitmap;
    }

    private static void OnImageDownloaded(object sender, EventArgs e)
    {
        if (sender is not BitmapImage bitmap)
        {
            return;
        }

        SaveToCache(GetCacheFile(bitmap.UriSource.OriginalString), bitmap);
    }

    /// <summary>
    /// Names the cached file by a hash of the whole URL plus the URL's extension, so two URLs
    /// ending in "icon.png" get separate cached files.
    /// </summary>
    private static string GetCacheFile(string url) =>
        Path.Combine(GetCacheFolder(), Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(url))) + Path.GetExtension(new Uri(url).LocalPath));

    private static string GetCacheFolder()
    {
        // The folder sits in the roaming application data folder and is created on demand on every
        // call.
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            HomeUpdater, "Cache");

        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }

        return folder;
    }

    private static void SaveToCache(string filePath, BitmapImage bitmapImage)
    {
        try
        {
            var extension = Path.GetExtension(filePath).ToLower();
            // Other extensions, such as ".jpg" or ".ico", are encoded as PNG but keep their
            // original file name.
            BitmapEncoder encoder = extension switch
            {
                ".png" => new PngBitmapEncoder(),
                ".jpeg" => new JpegBitmapEncoder(),
                ".tiff" => new TiffBitmapEncoder(),
                _ => new PngBitmapEncoder()
            };

            encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
            // FileMode.Create overwrites an existing cache entry with the same name.
            using var stream = new FileStream(filePath, FileMode.Create);
            encoder.Save(stream);
        }
        catch
        {
            // Ignored
        }
    }
}
