/*
 * Runs external programs and ends processes by name, logging failures through Trace instead of
 * throwing. One runner captures standard output with a hidden window. The other goes through the
 * shell, so it can request elevation, and reports the exit code. EndProcess kills every process
 * with a given name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;

namespace Core.Connection.Android.Utilities
{
    internal static class ProcessTool
    {
        internal static string RunProcessWidthOutput(string startupExePath, string argument)
        {
            string ret = "";
            try
            {
                // Redirection needs UseShellExecute false. The working directory is the
                // executable's folder, so relative paths in the arguments resolve there.
                Process proc = new Process()
                {
                    StartInfo =
                    {
                        FileName = startupExePath,
                        Arguments = argument,
                        UseShellExecute = false,
                        RedirectStandardInput = true,
                        RedirectStandardError = true,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        WorkingDirectory = Path.GetDirectoryName(startupExePath)
                    }
                };

                proc.Start();
                // Stderr is drained in the background while stdout is read to the end.
                var errTask = proc.StandardError.ReadToEndAsync();
                // Reading both pipes at once matters, because a child that fills the unread pipe
                // blocks, and ReadToEnd here would then never return.
                ret = proc.StandardOutput.ReadToEnd();
                var errMsg = errTask.Result;
                if (!string.IsNullOrEmpty(errMsg))
                {
                    Trace.TraceError($"run <{startupExePath}> return error: {errMsg}");
                }

                // Output is complete before the wait, since both pipes reached end of stream; on
                // any exception the empty string is returned.
                proc.WaitForExit();
                proc.Close();
            }
            catch (Exception e)
            {
                Trace.TraceError($"run <{startupExePath}> exception: {e.Message}");
            }

            return ret;
        }

        /// <summary>
        /// Returns the process exit code, or -1000 when starting or waiting throws, for example
        /// when an elevation prompt is declined.
        /// </summary>
        internal static int RunProcessWidthExitCode(string startupExePath, string argument, bool isUseAdmi)
        {
            const int unkonwnExitCode = -1000;
            int code = unkonwnExitCode;
            try
            {
                Process p = new Process();
                WindowsPrincipal winPriPal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                if (isUseAdmi)
                {
                    // The runas verb, which only works with UseShellExecute true, is added only
                    // when elevation is asked for and the current user is not already an
                    // administrator.
                    if (!winPriPal.IsInRole(WindowsBuiltInRole.Administrator))
                    {
                        p.StartInfo.Verb = "runas";
                    }
                }

                p.StartInfo.FileName = startupExePath;
                p.StartInfo.Arguments = argument;
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                p.Exited += new EventHandler(Cmd_Exited);
                p.Start();
                p.WaitForExit();
                code = p.ExitCode;
                p.Close();
            }
            catch (Exception e)
            {
                Trace.TraceError($"run <{startupExePath}> exception: {e.Message}");
            }

            return code;
        }

        private static void Cmd_Exited(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 终止指定的进程
        /// </summary>
        internal static bool EndProcess(string processName)
        {
            bool ret = false;
            try
            {
                // Process names are given without the .exe extension. Returns false when none
                // match. If a Kill throws, the remaining processes are left running and false is
                // returned.
                var pros = Process.GetProcessesByName(processName);
                if (null != pros && pros.Count() > 0)
                {
                    foreach (var pro in pros)
                    {
                        pro.Kill();
                    }

                    ret = true;
                }
            }
            catch (Exception e)
            {
                Trace.TraceWarning($"end process <{processName}> failed: {e.Message}");
            }

            return ret;
        }
    }
}
