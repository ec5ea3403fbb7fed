using System;
using System.Windows.Media;

namespace Utilities.Converts
{
    /// <summary>
    /// Colors from "#RRGGBB" / "#AARRGGBB" text, and random opaque colors (the chat senders' name
    /// colors).
    /// </summary>
    public static class ConvertColor
    {
        private static readonly Random _random = new Random();

        public static Color HexToColor(string hex)
        {
            return (Color)ColorConverter.ConvertFromString(hex.StartsWith("#") ? hex : "#" + hex);
        }

        public static Color CreateRandomColor()
        {
            lock (_random)
            {
                return Color.FromRgb((byte)_random.Next(256), (byte)_random.Next(256), (byte)_random.Next(256));
            }
        }
    }
}
