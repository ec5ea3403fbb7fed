using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Utilities.CorrectString;

namespace Utilities.FileOperation
{
    /// <summary>
    /// File helpers; the path helpers can also be called on a string.
    /// </summary>
    public static class FileTool
    {
        /// <summary>
        /// Returns the path itself when no file stands there, else the first free "name(n).ext"
        /// beside it, e.g. "a.csv" -> "a(1).csv" -> "a(2).csv".
        /// </summary>
        public static string GetAvailableFilePath(this string filePath)
        {
            if (!File.Exists(filePath))
            {
                return filePath;
            }
            var folder = Path.GetDirectoryName(filePath) ?? "";
            var name = Path.GetFileNameWithoutExtension(filePath);
            var extension = Path.GetExtension(filePath);
            var index = 1;
            string result;
            do
            {
                result = Path.Combine(folder, name + "(" + index + ")" + extension);
                index++;
            }
            while (File.Exists(result));
            return result;
        }

        /// <summary>
        /// Creates (or overwrites) the file and hands its stream to write; any failure, opening
        /// or writing, goes to onError with the path and returns false.
        /// </summary>
        public static bool CreateFile(string filePath, Action<Stream> write, Action<(string path, Exception exception)> onError = null)
        {
            try
            {
                using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    write?.Invoke(stream);
                }
                return true;
            }
            catch (Exception e)
            {
                onError?.Invoke((filePath, e));
                return false;
            }
        }

        /// <summary>
        /// Copies the file, overwriting the target; 0 on success, -1 on failure, which goes to
        /// onError with the source path.
        /// </summary>
        public static int CopyFile(string sourcePath, string targetPath, Action<(string path, Exception exception)> onError = null)
        {
            try
            {
                File.Copy(sourcePath, targetPath, true);
                return 0;
            }
            catch (Exception e)
            {
                onError?.Invoke((sourcePath, e));
                return -1;
            }
        }
        /// <summary>
        /// As GetAvailableFilePath, for the file fileName in the folder folderPath.
        /// </summary>
        public static string GetAvailableFilePath(string folderPath, string fileName)
        {
            return GetAvailableFilePath(Path.Combine(folderPath, fileName));
        }

        /// <summary>
        /// The name with the characters a file name may not hold replaced.
        /// </summary>
        public static string GetAvailableFileName(this string fileName)
        {
            return CorrectStringTool.CorrectFileName(fileName);
        }

        /// <summary>
        /// Deletes the file; true when no file stands there afterwards.
        /// </summary>
        public static bool DeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.SetAttributes(filePath, FileAttributes.Normal);
                    File.Delete(filePath);
                }
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceWarning("delete file {0} failed: {1}", filePath, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes data to the file (made with its folder if missing); false on failure.
        /// </summary>
        public static bool SaveFile(string filePath, byte[] data)
        {
            try
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(filePath, data ?? new byte[0]);
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceWarning("save file {0} failed: {1}", filePath, e.Message);
                return false;
            }
        }

        /// <summary>
        /// The MD5 of the file as lower-case hex; "" when it can't be read.
        /// </summary>
        public static string GetFileMD5(string filePath)
        {
            try
            {
                using (var md5 = MD5.Create())
                using (var stream = File.OpenRead(filePath))
                {
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                }
            }
            catch (Exception e)
            {
                Trace.TraceWarning("md5 of {0} failed: {1}", filePath, e.Message);
                return "";
            }
        }

        /// <summary>
        /// True when the file's MD5 equals md5 (hex, any case); false for a missing file or md5.
        /// </summary>
        public static bool MatchFileMD5(string filePath, string md5)
        {
            if (string.IsNullOrWhiteSpace(md5) || !File.Exists(filePath))
            {
                return false;
            }
            return string.Equals(GetFileMD5(filePath), md5.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when the file carries an Authenticode signature whose subject names signer.
        /// </summary>
        public static bool GetFileSignature(string filePath, string signer)
        {
            try
            {
                var certificate = X509Certificate.CreateFromSignedFile(filePath);
                return certificate.Subject.IndexOf(signer, StringComparison.OrdinalIgnoreCase) >= 0;
            }
            catch (Exception e)
            {
                Trace.TraceWarning("signature of {0} unreadable: {1}", filePath, e.Message);
                return false;
            }
        }
    }
}
