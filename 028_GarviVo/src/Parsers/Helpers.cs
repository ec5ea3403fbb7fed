using System;
using System.Text;

namespace GarviVo.Parsers
{
    /// <summary>
    /// Time stamps of the device databases and text read from media tags.
    /// iTunesDB stamps count seconds of local time from 1904-01-01 (the Mac epoch); the SQLite
    /// databases count seconds from 1970-01-01 or 2001-01-01, to which the device's offset from
    /// UTC (seconds) is added to give its local time.
    /// </summary>
    public static class Helpers
    {
        private static readonly DateTime MacEpoch = new DateTime(1904, 1, 1, 0, 0, 0);
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0);
        private static readonly DateTime CocoaEpoch = new DateTime(2001, 1, 1, 0, 0, 0);

        public static DateTime GetDateTimeFromTimeStamp(uint timestamp)
        {
            return MacEpoch.AddSeconds(timestamp);
        }

        public static uint GetTimeStampFromDate(DateTime date)
        {
            double seconds = (date - MacEpoch).TotalSeconds;
            if (seconds <= 0)
            {
                return 0;
            }
            return seconds >= uint.MaxValue ? uint.MaxValue : (uint)seconds;
        }

        public static DateTime GetDateTimeFromTimeStamp1970(long timestamp, long timeOffset)
        {
            return UnixEpoch.AddSeconds((double)timestamp + timeOffset);
        }

        public static DateTime GetDateTimeFromTimeStamp2001(long timestamp, long timeOffset)
        {
            return CocoaEpoch.AddSeconds((double)timestamp + timeOffset);
        }

        public static DateTime GetDateTimeFromTimeStamp2001(double timestamp, long timeOffset)
        {
            return CocoaEpoch.AddSeconds(timestamp + timeOffset);
        }

        /// <summary>
        /// A tag text as it can be stored: null becomes "", the NUL padding and control
        /// characters of a fixed-size tag field go, and the ends are trimmed.
        /// </summary>
        public static string CheckEncode(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            StringBuilder builder = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (!char.IsControl(c))
                {
                    builder.Append(c);
                }
            }
            return builder.ToString().Trim();
        }
    }
}
