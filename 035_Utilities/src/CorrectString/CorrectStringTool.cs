using System;
using System.IO;
using System.Linq;

namespace Utilities.CorrectString
{
    /// <summary>
    /// Makes names from the phone safe for the file system, and reads file names and extensions
    /// from paths that may hold characters Path rejects.
    /// </summary>
    public static class CorrectStringTool
    {
        private static readonly char[] InvalidChars = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).Distinct().ToArray();

        /// <summary>
        /// The name with every character a file name may not hold replaced by '_', trimmed of
        /// spaces and trailing dots; null gives "".
        /// </summary>
        public static string CorrectFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return "";
            }
            var chars = fileName.Select(c => InvalidChars.Contains(c) || char.IsControl(c) ? '_' : c).ToArray();
            return new string(chars).Trim().TrimEnd('.');
        }

        /// <summary>
        /// The name an attachment folder or file of a chat gets: the title made safe.
        /// </summary>
        public static string GetAttFileName(string title)
        {
            return CorrectFileName(title);
        }

        /// <summary>
        /// The part after the last separator ('/' or '\'); "" for null.
        /// </summary>
        public static string TryGetFileName(this string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            int index = path.LastIndexOfAny(new[] { '/', '\\' });
            return index < 0 ? path : path.Substring(index + 1);
        }

        /// <summary>
        /// The file name without its extension; "" for null.
        /// </summary>
        public static string TryGetFileNameWithoutExtension(this string path)
        {
            string name = TryGetFileName(path);
            int index = name.LastIndexOf('.');
            return index <= 0 ? name : name.Substring(0, index);
        }

        /// <summary>
        /// The extension with its dot (".jpg"), or "" when the file name has none.
        /// </summary>
        public static string TryGetExtension(this string path)
        {
            string name = TryGetFileName(path);
            int index = name.LastIndexOf('.');
            return index < 0 ? "" : name.Substring(index);
        }
    }
}
