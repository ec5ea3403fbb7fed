using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace Utilities.FileOperation
{
    /// <summary>
    /// Folder helpers.
    /// </summary>
    public static class DirectoryTool
    {
        /// <summary>
        /// Deletes the folder with all it holds (read-only files too); true when no folder
        /// stands there afterwards.
        /// </summary>
        public static bool DeleteFolder(string folderPath)
        {
            try
            {
                if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
                {
                    return true;
                }
                foreach (var file in Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }
                Directory.Delete(folderPath, true);
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("delete folder {0} failed: {1}", folderPath, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// DeleteFolder on a worker task.
        /// </summary>
        public static Task<bool> DeleteFolderAsync(string folderPath)
        {
            return Task.Run(() => DeleteFolder(folderPath));
        }

        /// <summary>
        /// How many files the folder and its subfolders hold; 0 when it is missing.
        /// </summary>
        public static int GetFolderFileCount(string folderPath)
        {
            return Directory.Exists(folderPath) ? Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories).Length : 0;
        }

        /// <summary>
        /// The folder path itself when nothing stands there, else the first free "path(n)";
        /// isCreate makes the folder.
        /// </summary>
        public static string GetAvailablePath(string folderPath, bool isCreate)
        {
            string result = folderPath;
            int index = 1;
            while (Directory.Exists(result) || File.Exists(result))
            {
                result = folderPath + "(" + index + ")";
                index++;
            }
            if (isCreate)
            {
                Directory.CreateDirectory(result);
            }
            return result;
        }

        /// <summary>
        /// Copies the folder with its subfolders into targetPath; existing files are replaced
        /// only when isOverwrite. False when the copy fails.
        /// </summary>
        public static bool CopyFolder(string sourcePath, string targetPath, bool isOverwrite)
        {
            try
            {
                Directory.CreateDirectory(targetPath);
                foreach (var folder in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
                {
                    Directory.CreateDirectory(Path.Combine(targetPath, folder.Substring(sourcePath.Length).TrimStart('\\', '/')));
                }
                foreach (var file in Directory.GetFiles(sourcePath, "*", SearchOption.AllDirectories))
                {
                    string target = Path.Combine(targetPath, file.Substring(sourcePath.Length).TrimStart('\\', '/'));
                    if (isOverwrite || !File.Exists(target))
                    {
                        File.Copy(file, target, true);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("copy folder {0} failed: {1}", sourcePath, ex.Message);
                return false;
            }
        }
    }
}
