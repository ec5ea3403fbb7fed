using System.IO;

namespace Core.AndroidSupport.Utility
{
    public static class HttpTools
    {
        /// <summary>
        /// The file name without its extension, e.g. "a.b.tiff" gives "a.b".
        /// </summary>
        public static string ClearExistExtensionName(string fileName)
        {
            return Path.GetFileNameWithoutExtension(fileName);
        }
    }
}
