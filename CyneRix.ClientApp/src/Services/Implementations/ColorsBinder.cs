using CyneRix.Core.Settings;
using CyneRix.Core.Settings.Models;
using CyneRix.ClientApp.Helper;
using CyneRix.ClientApp.Services.Interfaces;
using System.Windows;
using System.Windows.Media;

namespace CyneRix.ClientApp.Services.Implementations
{
    public class ColorsBinder : IColorsBinder
    {
        private readonly ISettingsManager settingsManager;
        private readonly IThemesManager themesManager;
        private Dictionary<string, string> colors = new()
        {
            ["Red"] =          "#FF0000",
            ["Green"] =        "#008000",
            ["Crimson Red"] =  "#D72638",
            ["Tangerine"] =    "#F46036",
            ["Goldenrod"] =    "#FFD23F",

            ["Lime Green"] =   "#5AFF3D",
            ["Emerald"] =      "#3DDC97",
            ["Teal"] =         "#0EAD69",

            ["Sky Blue"] =     "#49BFE0",
            ["Azure"] =        "#3F88C5",
            ["Indigo"] =       "#5E60CE",

            ["Violet"] =       "#9D4EDD",
            ["Magenta"] =      "#E04F9F",
            ["Blush Pink"] =   "#F78DA7",

            ["Peach"] =        "#FFB86F",
            ["Light Yellow"] = "#FFF176",
            ["Mint"] =         "#C1FBA4",

            ["Pale Blue"] =    "#B2F7EF",
            ["Lavender"] =     "#D4A5FF",

            ["Slate Gray"] =   "#6C757D",
            ["Mauve Brown"] =  "#7A5C61",
            ["Sienna"] =       "#A0522D",
        };
        public ColorsBinder(ISettingsManager settingsManager, 
                            IThemesManager themesManager)
        {
            this.settingsManager = settingsManager;
            this.themesManager = themesManager;
        }
        public void BindColors()
        {
            AppearanceSettings appearanceConfig = settingsManager.GetAppearanceSettings();
            bool isDark = themesManager.GetActiveTheme() == "Dark";
            if (!colors.TryGetValue(appearanceConfig.OutdatedLabelColor, out var hexColorOutdated))
                hexColorOutdated = colors["Red"];
            if (!colors.TryGetValue(appearanceConfig.UpToDateLabelColor, out var hexColorUpToDate))
                hexColorUpToDate = colors["Green"];
            int brightness = isDark ? 20 : -20;
            var keyValuePairs = new Dictionary<string, string>
            {
                { "App.Theme.Status.OutDate", ColorsHelper.AdjustBrightness(hexColorOutdated, brightness) },
                { "App.Theme.Status.UpToDate", ColorsHelper.AdjustBrightness(hexColorUpToDate, brightness) }
            };
            foreach (var kvp in keyValuePairs)
            {
                if (Application.Current.Resources.Contains(kvp.Key))
                {
                    Application.Current.Resources[kvp.Key] = new SolidColorBrush((Color)ColorConverter.ConvertFromString(kvp.Value));
                }
            }
        }
        public Dictionary<string, string> GetAvailableColors() => colors;
    }
}
