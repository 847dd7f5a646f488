/*
 * Loads the logo images shipped as resources of the updater (Assets/<name>.png).
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CyneRix.UpdaterApp.Common
{
    public static class ImageHelper
    {
        public static ImageSource GetLogoImage(string name)
        {
            return new BitmapImage(new Uri($"pack://application:,,,/CyneRix.UpdaterApp;component/Assets/{name}.png"));
        }
    }
}
