using System;
using System.Diagnostics;
using System.IO;
using ToolsHelper.RegisterInfo;
using ToolsHelper.SysLog;

namespace ToolsHelper.Tool
{
    /// <summary>
    /// File name helpers that never throw on a bad path, the program's temp folder, the copy of a
    /// device database kept for support, and running a console command.
    /// </summary>
    public static class Tools
    {
        private static readonly char[] PathSeparators = { '\\', '/', ':' };

        /// <summary>
        /// The program's own folder under the user's temp folder (created when missing).
        /// </summary>
        public static string GetSystemiMobieTempPath()
        {
            string path = Path.Combine(Path.GetTempPath(), SoftwareInfo.RunIncName);
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Create temp folder failed:" + ex.Message);
            }
            return path;
        }

        /// <summary>
        /// Replaces each character a file name cannot hold with '_'.
        /// </summary>
        public static string CorrectFileName(this string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }
            char[] invalid = Path.GetInvalidFileNameChars();
            char[] chars = fileName.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(invalid, chars[i]) >= 0 || chars[i] == ':' || chars[i] == '\\' || chars[i] == '/')
                {
                    chars[i] = '_';
                }
            }
            return new string(chars);
        }

        /// <summary>
        /// The last element of a device or local path ('\', '/' or ':' separated); "" when none.
        /// </summary>
        public static string TryGetFileName(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            string trimmed = path.TrimEnd(PathSeparators);
            int index = trimmed.LastIndexOfAny(PathSeparators);
            return index < 0 ? trimmed : trimmed.Substring(index + 1);
        }

        /// <summary>
        /// The name of the item a path ends in, file or folder.
        /// </summary>
        public static string TryGetFolderName(string path)
        {
            return TryGetFileName(path);
        }

        /// <summary>
        /// The extension with its dot, "" when the name has none.
        /// </summary>
        public static string TryGetExtension(string path)
        {
            string name = TryGetFileName(path);
            int dot = name.LastIndexOf('.');
            return dot < 0 ? "" : name.Substring(dot);
        }

        public static string TryGetFileNameWithoutExtension(string path)
        {
            string name = TryGetFileName(path);
            int dot = name.LastIndexOf('.');
            return dot < 0 ? name : name.Substring(0, dot);
        }

        /// <summary>
        /// True when the file is gone afterwards (deleted, or there was none).
        /// </summary>
        public static bool TryDeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.SetAttributes(path, FileAttributes.Normal);
                    File.Delete(path);
                }
                return !File.Exists(path);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Delete file failed:" + path + " " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Keeps a copy of a database read from the device, as DataBaseBackup\category\fileName
        /// under the program's temp folder, so that a failed read can be looked into.
        /// </summary>
        public static void BackupDataBaseToFolder(string sourcePath, string fileName, string category)
        {
            try
            {
                if (string.IsNullOrEmpty(sourcePath) || !File.Exists(sourcePath))
                {
                    return;
                }
                string folder = Path.Combine(GetSystemiMobieTempPath(), "DataBaseBackup", category ?? "");
                Directory.CreateDirectory(folder);
                File.Copy(sourcePath, Path.Combine(folder, CorrectFileName(fileName)), true);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Backup database to folder failed:" + ex.Message);
            }
        }

        /// <summary>
        /// Runs a command through cmd.exe, waits for it, and returns what it printed.
        /// </summary>
        public static string RunCmd(string command)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo("cmd.exe", "/c " + command)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true
                };
                using (Process process = Process.Start(info))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return output;
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Run cmd failed:" + command + " " + ex.Message);
                return "";
            }
        }
    }
}
