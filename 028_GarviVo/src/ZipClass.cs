using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace GarviVo
{
    /// <summary>
    /// Reads parts of an app archive (.ipa, a zip file).
    /// </summary>
    public static class ZipClass
    {
        /// <summary>
        /// Extracts the top-level entry fileName (e.g. iTunesMetadata.plist) into tempPath and
        /// returns its local path; "" when the archive has no such entry.
        /// </summary>
        public static string UnZipExtractMetadata(string zipPath, string fileName, string tempPath, string password)
        {
            using (ZipFile zip = Open(zipPath, password))
            {
                ZipEntry entry = zip.GetEntry(fileName);
                if (entry == null || !entry.IsFile)
                {
                    return "";
                }
                Directory.CreateDirectory(tempPath);
                string target = Path.Combine(tempPath, Path.GetFileName(fileName));
                Write(zip, entry, target);
                return target;
            }
        }

        /// <summary>
        /// Extracts every entry under folderName/ into targetPath, keeping the sub-folders below it.
        /// Returns 0 on success, 1 when the archive has no such folder.
        /// </summary>
        public static int UnMakeZipFolder(string zipPath, string folderName, string targetPath, string password)
        {
            string prefix = folderName.TrimEnd('/') + "/";
            int count = 0;
            using (ZipFile zip = Open(zipPath, password))
            {
                foreach (ZipEntry entry in zip)
                {
                    if (!entry.IsFile || !entry.Name.StartsWith(prefix, StringComparison.Ordinal))
                    {
                        continue;
                    }
                    string relative = entry.Name.Substring(prefix.Length).Replace('/', Path.DirectorySeparatorChar);
                    string target = Path.GetFullPath(Path.Combine(targetPath.TrimEnd('\\', '/'), relative));
                    if (!target.StartsWith(Path.GetFullPath(targetPath.TrimEnd('\\', '/')), StringComparison.Ordinal))
                    {
                        continue;
                    }
                    Write(zip, entry, target);
                    count++;
                }
            }
            return count > 0 ? 0 : 1;
        }

        private static ZipFile Open(string zipPath, string password)
        {
            ZipFile zip = new ZipFile(zipPath);
            if (!string.IsNullOrEmpty(password))
            {
                zip.Password = password;
            }
            return zip;
        }

        private static void Write(ZipFile zip, ZipEntry entry, string target)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (Stream input = zip.GetInputStream(entry))
            using (FileStream output = File.Create(target))
            {
                input.CopyTo(output);
            }
        }
    }
}
