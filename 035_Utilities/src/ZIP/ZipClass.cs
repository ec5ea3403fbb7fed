using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Utilities.ZIP
{
    /// <summary>
    /// Packs files into a zip archive.
    /// </summary>
    public class ZipClass
    {
        /// <summary>
        /// Every file under the folder, its subfolders included; none when the folder is missing.
        /// </summary>
        public static string[] GetFiles(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories) : new string[0];
        }

        /// <summary>
        /// Writes the files into a new zip at zipFilePath, each under its path below the folder the
        /// files share. level: 0 stores, 1 to 5 compress fast, higher compress best.
        /// </summary>
        public static void MakeZipFile(string[] files, string zipFilePath, int level)
        {
            string root = files.Length == 0 ? "" : Path.GetDirectoryName(Path.GetFullPath(files[0]));
            while (files.Any(f => !Path.GetFullPath(f).StartsWith(root + Path.DirectorySeparatorChar)))
            {
                root = Path.GetDirectoryName(root);
            }
            CompressionLevel compression = level == 0 ? CompressionLevel.NoCompression : (level < 6 ? CompressionLevel.Fastest : CompressionLevel.Optimal);
            using (var archive = ZipFile.Open(zipFilePath, ZipArchiveMode.Create))
            {
                foreach (string file in files)
                {
                    archive.CreateEntryFromFile(file, Path.GetFullPath(file).Substring(root.Length + 1).Replace('\\', '/'), compression);
                }
            }
        }
    }
}
