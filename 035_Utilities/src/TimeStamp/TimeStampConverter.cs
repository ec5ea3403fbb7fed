using System;

namespace Utilities.TimeStamp
{
    /// <summary>
    /// Converts time stamps counted from 1970-01-01 (Unix, Android) or 2001-01-01 (Apple) UTC to
    /// local times and back.
    /// </summary>
    public static class TimeStampConverter
    {
        private static readonly DateTime Epoch1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly DateTime Epoch2001 = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Above this a stamp counts milliseconds rather than seconds (seconds would be past the
        /// year 5000).
        /// </summary>
        private const double MillisecondThreshold = 100000000000d;

        /// <summary>
        /// Milliseconds since 1970 of a UTC time.
        /// </summary>
        public static long GetTimeStamp1970(DateTime utcTime)
        {
            return (long)(utcTime.ToUniversalTime() - Epoch1970).TotalMilliseconds;
        }

        /// <summary>
        /// Local time of a stamp since 1970, in seconds or milliseconds (told apart by size).
        /// </summary>
        public static DateTime GetDateTimeFromTimeStamp1970(double timeStamp)
        {
            return Epoch1970.AddMilliseconds(ConvertLowToHightTimeSeconds(timeStamp)).ToLocalTime();
        }

        /// <summary>
        /// Local time of an Apple stamp: seconds (or nanoseconds in newer databases) since 2001.
        /// </summary>
        public static DateTime GetDateTimeFromTimeStamp2001(double timeStamp)
        {
            double seconds = Math.Abs(timeStamp) > MillisecondThreshold ? timeStamp / 1000000000d : timeStamp;
            return Epoch2001.AddSeconds(seconds).ToLocalTime();
        }

        /// <summary>
        /// A stamp in milliseconds, as the phone's messages carry it: microseconds are divided by
        /// 1000, milliseconds stay.
        /// </summary>
        public static double ConvertHightToLowTime(double timeStamp)
        {
            return Math.Abs(timeStamp) > MillisecondThreshold * 1000d ? timeStamp / 1000d : timeStamp;
        }

        /// <summary>
        /// A stamp in milliseconds: seconds are multiplied by 1000, milliseconds stay.
        /// </summary>
        public static double ConvertLowToHightTimeSeconds(double timeStamp)
        {
            return Math.Abs(timeStamp) > MillisecondThreshold || timeStamp == 0 ? timeStamp : timeStamp * 1000d;
        }
    }
}
