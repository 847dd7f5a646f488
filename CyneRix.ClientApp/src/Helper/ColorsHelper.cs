/*
 * Lightens (positive brightness) or darkens (negative) a "#RRGGBB" or "#AARRGGBB" color by the
 * given percentage: +20 moves each channel 20 % of the way to white, -20 takes 20 % off it.
 */
using System;
using System.Globalization;
using System.Linq;

namespace CyneRix.ClientApp.Helper;

public static class ColorsHelper
{
    public static string AdjustBrightness(string hexColor, int brightness)
    {
        var hex = hexColor.TrimStart('#');
        var alpha = hex.Length == 8 ? hex[..2] : string.Empty;
        var factor = Math.Clamp(brightness, -100, 100) / 100.0;

        var channels = Enumerable.Range(0, 3).Select(i =>
        {
            int value = int.Parse(hex.Substring(alpha.Length + i * 2, 2), NumberStyles.HexNumber);
            double adjusted = factor > 0 ? value + (255 - value) * factor : value * (1 + factor);
            return ((int)Math.Round(adjusted)).ToString("X2");
        });

        return "#" + alpha + string.Concat(channels);
    }
}
