using System;
using System.Diagnostics;
using System.IO;

namespace Utilities.Extensions
{
    /// <summary>
    /// String helpers.
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// string.Format that does not throw: a null format gives "", a format that does not fit
        /// the arguments is returned as it is (and traced).
        /// </summary>
        public static string Format(this string format, params object[] args)
        {
            if (format == null)
            {
                return "";
            }
            try
            {
                return string.Format(format, args ?? new object[0]);
            }
            catch (FormatException ex)
            {
                Trace.TraceWarning("format '{0}' failed: {1}", format, ex.Message);
                return format;
            }
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Path.GetFileName / Path.GetExtension of the path (null for null).
        /// </summary>
        public static string GetFileName(this string path)
        {
            return Path.GetFileName(path);
        }

        public static string GetExtension(this string path)
        {
            return Path.GetExtension(path);
        }

        public static bool EqualsIgnoreCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsExistsFile(this string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(path);
        }

        public static bool IsExistsFolder(this string path)
        {
            return !string.IsNullOrEmpty(path) && Directory.Exists(path);
        }

        /// <summary>
        /// Path.Combine of the folder and the parts.
        /// </summary>
        public static string Combine(this string folder, params string[] parts)
        {
            string result = folder ?? "";
            foreach (var part in parts)
            {
                result = Path.Combine(result, part ?? "");
            }
            return result;
        }
    }
}
