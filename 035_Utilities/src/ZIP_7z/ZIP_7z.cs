using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace Utilities.ZIP_7z
{
    /// <summary>
    /// Packs, unpacks and tests archives with 7z.exe, shipped beside the program, and reports
    /// its progress in percent.
    /// </summary>
    public class ZIP_7z
    {
        private const string processName = "7z";

        public event Action<double> ProgressEvent;

        /// <summary>
        /// Extracts sourcePath into the folder targetPath with threadCount threads; true when 7z
        /// reports no error.
        /// </summary>
        public bool DeCompress(string sourcePath, string targetPath, int threadCount)
        {
            return Run(string.Format("x \"{0}\" -o\"{1}\" -y -bsp1 -mmt{2}", sourcePath, targetPath, threadCount));
        }

        /// <summary>
        /// Packs the content of the folder sourcePath into targetPath, the archive type following
        /// its extension; true when 7z reports no error.
        /// </summary>
        public bool Compress(string sourcePath, string targetPath, int threadCount)
        {
            return Run(string.Format("a \"{0}\" \"{1}\" -y -bsp1 -mmt{2}", targetPath, Path.Combine(sourcePath, "*"), threadCount));
        }

        /// <summary>
        /// True when the archive is whole: 7z tests every entry without error.
        /// </summary>
        public bool Completeness(string path)
        {
            return Run(string.Format("t \"{0}\" -bsp1", path));
        }

        /// <summary>
        /// Ends every running 7z process.
        /// </summary>
        public void KillProcess()
        {
            foreach (var process in Process.GetProcessesByName(processName))
            {
                try
                {
                    process.Kill();
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("kill 7z failed: " + ex.Message);
                }
            }
        }

        private bool Run(string arguments)
        {
            var process = new Process
            {
                StartInfo =
                {
                    FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, processName + ".exe"),
                    Arguments = arguments,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                }
            };
            process.OutputDataReceived += (s, e) =>
            {
                // 7z prints progress as "  42% ..." lines.
                var match = e.Data == null ? Match.Empty : Regex.Match(e.Data, @"^\s*(\d+)%");
                if (match.Success)
                {
                    ProgressEvent?.Invoke(double.Parse(match.Groups[1].Value));
                }
            };
            try
            {
                process.Start();
                process.BeginOutputReadLine();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (!string.IsNullOrEmpty(error))
                {
                    Trace.TraceWarning("7z " + arguments + ": " + error);
                }
                return process.ExitCode == 0;
            }
            catch (Exception ex)
            {
                Trace.TraceError("run 7z failed: " + ex.Message);
                return false;
            }
            finally
            {
                process.Dispose();
            }
        }
    }
}
