using System;
using System.Diagnostics;
using System.Text;
using Utilities.Exceptions;

namespace Utilities.ProcessOperation
{
    /// <summary>
    /// Starts other programs and command lines, and ends programs by name.
    /// </summary>
    public static class ProcessTool
    {
        /// <summary>
        /// Runs the command line through cmd.exe in workingDirectory and waits for it; its
        /// output (standard output, then error output), or "" when it can't be started.
        /// </summary>
        public static string RunCMD(string command, string workingDirectory)
        {
            try
            {
                var startInfo = new ProcessStartInfo("cmd.exe", "/c " + command)
                {
                    WorkingDirectory = workingDirectory,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    StandardOutputEncoding = Encoding.UTF8
                };
                using (var process = Process.Start(startInfo))
                {
                    var error = process.StandardError.ReadToEndAsync();
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return output + error.Result;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("run cmd <{0}> failed: {1}", command, ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Starts the program and returns at once; isUseAdmin asks Windows to run it as
        /// administrator. A start that fails is traced and handed to onError.
        /// </summary>
        public static bool RunProgress(ProcessStartInfo startInfo, bool isUseAdmin, Action<ProcessException> onError = null)
        {
            try
            {
                if (isUseAdmin)
                {
                    startInfo.UseShellExecute = true;
                    startInfo.Verb = "runas";
                }
                Process.Start(startInfo)?.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError("start <{0}> failed: {1}", startInfo.FileName, ex.Message);
                onError?.Invoke(new ProcessException("start " + startInfo.FileName + " failed: " + ex.Message, ex));
                return false;
            }
        }

        public static bool RunProgress(string fileName, string arguments, bool isUseAdmin, Action<ProcessException> onError = null)
        {
            return RunProgress(new ProcessStartInfo(fileName, arguments), isUseAdmin, onError);
        }

        /// <summary>
        /// Ends every process with the name (without ".exe"); failures are traced.
        /// </summary>
        public static void KillProcess(string processName)
        {
            foreach (var process in Process.GetProcessesByName(processName))
            {
                try
                {
                    process.Kill();
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("kill {0} failed: {1}", processName, ex.Message);
                }
                finally
                {
                    process.Dispose();
                }
            }
        }
    }
}
