using System;
using System.Globalization;
using Utilities.TimeStamp;

namespace Utilities.Converts
{
    /// <summary>
    /// Turns time stamps of unknown unit into local times: seconds, milliseconds or
    /// microseconds since 1970 (Android) or since 2001 (Apple), told apart by size.
    /// </summary>
    public static class ConvertDateTime
    {
        public static DateTime ConvertDateTimeAuto(this long timeStamp, int baseYear = 1970)
        {
            return ConvertDateTimeAuto((double)timeStamp, baseYear);
        }

        public static DateTime ConvertDateTimeAuto(this double timeStamp, int baseYear = 1970)
        {
            double seconds = timeStamp;
            while (Math.Abs(seconds) > 100000000000d)
            {
                seconds /= 1000d;
            }
            var epoch = new DateTime(baseYear == 2001 ? 2001 : 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddSeconds(seconds).ToLocalTime();
        }

        /// <summary>
        /// As above for a stamp in text; text that is no number gives DateTime.MinValue.
        /// </summary>
        public static DateTime ConvertDateTimeAuto(this string timeStamp, int baseYear = 1970)
        {
            return double.TryParse(timeStamp, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? ConvertDateTimeAuto(value, baseYear) : DateTime.MinValue;
        }

        /// <summary>
        /// The date part as text, e.g. "2024-05-01".
        /// </summary>
        public static string ConvertDateTimeToDateText(this DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
