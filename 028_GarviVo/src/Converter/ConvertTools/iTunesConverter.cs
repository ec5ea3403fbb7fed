/*
 * Runs an ffmpeg executable from the application folder to transcode one file at a time, and
 * reports progress and completion through events. Convert first runs ffmpeg synchronously with
 * only an input, to read the source duration. It then starts the real conversion asynchronously
 * and blocks on a named auto-reset event. Stderr lines from the running process drive the progress
 * event as a percentage of that duration. The Exited handler raises the completion event and then
 * signals the named event, which releases Convert.
 */
using System;
using System.IO;
using System.Diagnostics;
using GarviVo.Converter.FFMPEGEncoderAsync;
using GarviVo.Converter.MediaEntity;
using System.Threading;
using ToolsHelper.SysLog;
using System.Text.RegularExpressions;

namespace GarviVo.Converter.ConvertTools
{
    public sealed class iTunesConverConfig
    {

    }

    public class iTunesConverter
    {
        private static readonly object syncLock = new object();
        private static volatile iTunesConverter _instence = null;
        private iTunesConverter() 
        {
        }

 

        /// <summary>
        /// Double-checked locking on a volatile field creates the single instance and, with it, the
        /// named "ProcessSync" event that Convert waits on; the event starts unsignaled.
        /// </summary>
        public static iTunesConverter getInstence()
        {
            if (_instence == null)
            {
                lock (syncLock)
                {
                    if (_instence == null)
                    {
                        evh = new EventWaitHandle(false,  EventResetMode.AutoReset, "ProcessSync");
                        _instence = new iTunesConverter();
                    }
                }

            }
            return _instence;
        }

        public delegate void iTunesConvertProcessEventHandler(short process);
        public event iTunesConvertProcessEventHandler iTunesCvProcessEvent;
        public delegate void iTunesConvertCompleteHandler(bool isConvertSuccess, string targetpath);

        public event iTunesConvertCompleteHandler iTunesConvertCompleteEvent;


        private static EventWaitHandle evh;

        /// <summary>
        /// Source duration in whole seconds, set on each Convert call; a value of zero turns off
        /// progress reporting.
        /// </summary>
        private long CurrentFileTotalTimes = 0;
        private string ffmpegpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.static.exe");

        /// <summary>
        /// The MediaFile duration is replaced by the value parsed from ffmpeg's stderr. For
        /// "Duration: 00:03:25.47", the 11-character slice splits into 00, 03, 25 and 47, and the
        /// last part is taken as milliseconds. That gives 205.047 s, which truncates to 205. Output
        /// with no Duration line, or a slice that does not parse, yields zero.
        /// </summary>
        private void GetFileTotalTimes(string sourcePath)
        {
            MediaFile mediafile = new MediaFile(sourcePath);
            CurrentFileTotalTimes = System.Convert.ToInt64(mediafile.Duration.TotalSeconds);//获取视频长度

            string parameters = string.Format("-i \"{0}\"", sourcePath);
            string result = SyncExcute(parameters);
            if (!string.IsNullOrEmpty(result))
            {
                int durationIndex = result.IndexOf("Duration: ");
                if (durationIndex >= 0 && result.Length >= durationIndex + "Duration: ".Length + "00:00:00.00".Length)
                {
                    result = result.Substring(durationIndex + "Duration: ".Length, "00:00:00.00".Length);
                }
                else
                {
                    result = string.Empty;
                }
            }
            string[] resutls = result.Split(new char[] { ':', '.' });
            TimeSpan ts = new TimeSpan();
            if (resutls.Length == 4)
            {
                try
                {
                    ts = new TimeSpan(0, System.Convert.ToInt16(resutls[0]), System.Convert.ToInt16(resutls[1]), System.Convert.ToInt16(resutls[2]), System.Convert.ToInt16(resutls[3]));
                }
                catch (FormatException)
                {
                    ts = new TimeSpan();
                }
                catch (OverflowException)
                {
                    ts = new TimeSpan();
                }
            }
            CurrentFileTotalTimes = (long)ts.TotalSeconds;
        }

        /// <summary>
        /// Blocks the caller until proc_Exited signals the named event. If the ffmpeg file is
        /// missing, it logs and returns without raising either event. With empty parameters the
        /// command is just -i "source" "target", which leaves every format choice to ffmpeg.
        /// </summary>
        public void Convert(string sourcePath, string targetPath, string parameters)
        {
            if (!File.Exists(ffmpegpath))
            {
                LogMessager.WriteInfo("ffmpeg.static.ext not exist");
                return;
            }
            GetFileTotalTimes(sourcePath);
            string param = "";
            if (!string.IsNullOrEmpty(parameters))
            {
                param = string.Format("-i \"{0}\" {1}  \"{2}\"", sourcePath, parameters, targetPath);
            }
            else
            {
                param = string.Format("-i \"{0}\" \"{2}\"", sourcePath, parameters, targetPath);
            }
            AsyncCmdExcute(ffmpegpath, targetPath, param);
            evh.WaitOne();
        }

        /// <summary>
        /// The target path travels to the child as an environment variable, so proc_Exited can read
        /// it back from the sender's StartInfo. Only stderr is redirected because ffmpeg writes its
        /// progress there. EnableRaisingEvents is required for Exited to fire.
        /// </summary>
        public void AsyncCmdExcute(string exepath, string targetPath, string parameters)
        {
            ProcessStartInfo info = new ProcessStartInfo(ffmpegpath, parameters);
            info.EnvironmentVariables.Add("targetPath", targetPath);
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = false;
            info.RedirectStandardError = true;
            Process proc = new Process();
            proc.StartInfo = info;
            proc.EnableRaisingEvents = true;
            proc.ErrorDataReceived += new DataReceivedEventHandler(process_OutputDataReceived);
            proc.Exited += new EventHandler(proc_Exited);
            proc.Start();
            proc.BeginErrorReadLine();
            LogMessager.WriteDebug("RunProcessAsync method out");
        }

        /// <summary>
        /// Runs ffmpeg to completion and returns everything it wrote to stderr, or an empty string
        /// if starting or reading the process throws.
        /// </summary>
        private string SyncExcute(string Parameters)
        {
            ProcessStartInfo info = new ProcessStartInfo(ffmpegpath, Parameters);
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            string result = null;
            try
            {
                Process proc = Process.Start(info);
                result = proc.StandardError.ReadToEnd();
                proc.WaitForExit();
                proc.Close();
            }
            catch (Exception)
            {
                result = string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Success requires both exit code 0 and an existing target file. The completion event is
        /// raised before the named event is set, so its handlers run while the caller of Convert is
        /// still blocked.
        /// </summary>
        private void proc_Exited(object sender, EventArgs e)
        {
            Process Proc = (Process)sender;
            string targetPath = Proc.StartInfo.EnvironmentVariables["targetPath"];
            int exitcode = Proc.ExitCode;
            bool isExsit = File.Exists(targetPath);
            bool isConvertSuccess = exitcode.Equals(0) && isExsit;
            if (!isConvertSuccess)
            {
                LogMessager.WriteDebug(string.Format("Encoded Media Path: {0}, file exsit is {1}, proc exist code is {2}.", targetPath, isExsit, exitcode));
            }
            if (iTunesConvertCompleteEvent != null)
            {
                iTunesConvertCompleteEvent(isConvertSuccess, targetPath);
            }
            EventWaitHandle.OpenExisting("ProcessSync").Set();
            LogMessager.WriteDebug("proc_Exited method out");
        }

        /// <summary>
        /// Runs once for each stderr line of the conversion; lines starting with "frame" or "size"
        /// carry a time= value. With time=00:00:15.71 and a total of 205 s, 15 / 205 = 0.0732,
        /// which rounds to 0.07, so the event receives 7. Returning early on a zero total avoids
        /// dividing by zero. Exceptions are logged and that line is dropped.
        /// </summary>
        private void process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {

                if (this.CurrentFileTotalTimes == 0) return;
                if (e.Data != null)//frame= 472 fps= 51 q=4.0 size= 690kB time=00:00:15.71 bitrate= 359.5kbits/s    
                {
                    if (e.Data.StartsWith("frame") || e.Data.StartsWith("size"))
                    {
                        string[] ss = e.Data.Split(new string[] { " ", "=" }, StringSplitOptions.RemoveEmptyEntries);
                        TimeSpan ts = new TimeSpan();
                        short progress = (short)(Math.Round(
                            (decimal)ExtractCurrDateTime(e.Data.ToString(), out ts)
                            / (decimal)CurrentFileTotalTimes, 2) * 100);

                        if (iTunesCvProcessEvent != null)
                        {
                            iTunesCvProcessEvent(progress);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Error Data Received:" + ex.Message);
            }
        }


        /// <summary>
        /// 提取当前转换文件的视频长度
        /// </summary>
        /// <param name="progressStr">
        /// 
        /// </param>
        /// <param name="ts"></param>
        /// <returns></returns>
        private long ExtractCurrDateTime(string progressStr, out TimeSpan ts)
        {
            // Returns the time= value in whole seconds, rounded by Convert.ToInt64; a match that
            // does not split into four parts gives 0. For 15 s and 71 ms the value is 15.071,
            // returned as 15.
            ts = new TimeSpan(0);
            Regex regCurrTime = new Regex(@"[T|t]ime=.((\d|:|\.)*)", RegexOptions.Compiled);
            Match matchCurrTime = regCurrTime.Match(progressStr);
            if (matchCurrTime.Success)
            {
                string[] timeParts = matchCurrTime.Groups[1].Value.Split(new char[] { ':', '.' });
                if (timeParts.Length == 4)
                {
                    ts = new TimeSpan(0, System.Convert.ToInt16(timeParts[0]), System.Convert.ToInt16(timeParts[1]), System.Convert.ToInt16(timeParts[2]), System.Convert.ToInt16(timeParts[3]));
                }
            }
            return System.Convert.ToInt64(ts.TotalSeconds);
        }
    }
}
