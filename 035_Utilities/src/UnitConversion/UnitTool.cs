using System;
using System.Globalization;

namespace Utilities.UnitConversion
{
    /// <summary>
    /// Shows byte counts in the largest unit that keeps the number at 1 or more (1024 a step).
    /// </summary>
    public static class UnitTool
    {
        /// <summary>
        /// As below, for a byte count held in a long (a file's size).
        /// </summary>
        public static string GetFileSizeString(this long size, int decimals = 2)
        {
            return GetFileSizeString((double)size, decimals);
        }

        /// <summary>
        /// The size as text with its unit, e.g. 1536 gives "1.5 KB" (at most `decimals` digits
        /// after the point); negative sizes count as 0.
        /// </summary>
        public static string GetFileSizeString(double size, int decimals = 2)
        {
            UnitType unit = UnitType.B;
            double value = Scale(size, ref unit, false);
            return Math.Round(value, Math.Max(0, decimals)).ToString("0.##########", CultureInfo.InvariantCulture) + " " + unit;
        }

        /// <summary>
        /// The size in the largest unit at which it is still 1 or more, starting no lower than
        /// the unit passed in; the unit chosen is handed back in unitType. Rounded to 2 digits.
        /// </summary>
        public static double GetStorageStandard(double size, ref UnitType unitType)
        {
            return Math.Round(Scale(size, ref unitType, true), 2);
        }

        private static double Scale(double size, ref UnitType unit, bool keepMinimum)
        {
            double value = Math.Max(0, size);
            UnitType current = UnitType.B;
            while (current < UnitType.TB && (value >= 1024 || (keepMinimum && current < unit)))
            {
                value /= 1024;
                current++;
            }
            unit = current;
            return value;
        }
    }
}
