using System.IO;
using System.IO.Compression;

namespace Utilities.ZIP
{
    /// <summary>
    /// Unpacks zip archives.
    /// </summary>
    public class FolderToPackTool
    {
        /// <summary>
        /// Extracts every entry of the zip at sourcePath into the folder targetPath, overwriting files already there.
        /// </summary>
        public void Extration(string sourcePath, string targetPath, OperationInType type)
        {
            Directory.CreateDirectory(targetPath);
            using (var archive = ZipFile.OpenRead(sourcePath))
            {
                foreach (var entry in archive.Entries)
                {
                    string destination = Path.GetFullPath(Path.Combine(targetPath, entry.FullName));
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        Directory.CreateDirectory(destination);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    entry.ExtractToFile(destination, true);
                }
            }
        }
    }
}
