/*
 * Prepares a firmware package for a phone. It builds a list of candidate ROM entries, takes the
 * one flagged current, downloads its archive into a folder under the caller's ROM directory, and
 * accepts the archive only if a 7z completeness check passes. Downloads run in external processes,
 * started through cmd.exe or a bundled executable, and their console output is parsed for the file
 * name and for progress counts. Several fields (the candidate list, the package name, the current
 * step, the stop flag and the retry flag) are shared across calls. Each StartDownload resets them
 * before a run, and Stop sets the flag that the download paths poll between blocking steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Core.Samsung.Enums;
using Core.Samsung.Interface;
using Core.Samsung.Model;
using Core.Tracing;
using Core.Tracing.Enum;
using File = System.IO.File;
using Utilities.ZIP_7z;
using Process = System.Diagnostics.Process;

namespace Core.Samsung.Service
{
    public class SamsungService : ISamsungService
    {
        /// <summary>
        /// Package file name, or a full path when DownloadRom set it; null or empty means no
        /// package has been found yet. When it is set, the folder search and the download are
        /// skipped. The console parser also assigns it from "downloading" lines.
        /// </summary>
        private string _tempRomName;
        /// <summary>
        /// Step reported with console progress; DecryptRom switches it to decrypt, and a failed
        /// check puts it back to download.
        /// </summary>
        private PrepareRomStep _currentPrepareRomStep = PrepareRomStep.download;

        /// <summary>
        /// Set by Stop and cleared by each StartDownload; the download paths return null when they
        /// see it set after a blocking step.
        /// </summary>
        private bool stop;
        /// <summary>
        /// Active downloader used by DownloadRom; Stop calls StopDownload on it and drops the
        /// reference.
        /// </summary>
        private SamsungRomDownload _samRomDownload;
        /// <summary>
        /// Tracking category used when the downloader reports an error; only the RomInfo overload
        /// of StartDownload assigns it.
        /// </summary>
        private EventCategory _ec;
        /// <summary>
        /// Candidate ROMs. Every download path calls First(p =&gt; p.CurrentRom), which throws
        /// unless at least one entry is flagged current.
        /// </summary>
        private List<RomInfo> _samsungRomModels;

        public event Action<PrepareRomStep, long, long> ProgressEvent;

        /// <summary>
        /// Last current and total byte counts parsed from a console progress line.
        /// </summary>
        private long _currentSize = 0;
        private long _totalSize = 0;

        public event Action<RomGetError> ErrorEvent;

        /// <summary>
        /// 获取rom信息
        /// </summary>
        /// <param name="region"></param>
        /// <param name="version"></param>
        /// <param name="webExistRomInfo"></param>
        /// <returns></returns>
        public List<RomInfo> GetRomInfo(string region, string version, ref RomInfo webExistRomInfo)
        {
            // The list is replaced on every call, so a previous lookup's entries and any current
            // flag are discarded.
            _samsungRomModels = new List<RomInfo>();
            DowngradeService service = new DowngradeService();
            _samsungRomModels = service.GetRomInfos(region, version, ref webExistRomInfo);

            if (_samsungRomModels.Count > 0)
            {
                // When the lookup returns entries but none is flagged current, the first one is
                // flagged, so the later First(p => p.CurrentRom) calls always find a match.
                if(_samsungRomModels.FirstOrDefault(p => p.CurrentRom == true) == null)
                {
                    _samsungRomModels.First().CurrentRom = true;
                }
            }

            Trace.TraceInformation(string.Format("Get Rom Info Count : {0}",_samsungRomModels.Count));
            return _samsungRomModels;
        }

        /// <summary>
        /// 获取最新ROM版本 
        /// </summary>
        /// <returns></returns>
        public string GetLastestVersion()
        {
            // An empty candidate list gives null, which DownloadLatestRom treats as failure.
            if (_samsungRomModels.Count == 0)
            {
                return null;
            }

            // Model and region are placed on a command line, so each must be null or consist only
            // of letters, digits, underscore and hyphen.
            if (!IsSafeArgument(_samsungRomModels.First(p => p.CurrentRom == true).Model) || !IsSafeArgument(_samsungRomModels.First(p => p.CurrentRom == true).Region))
            {
                return null;
            }

            // Runs the checkupdate command through cmd.exe and splits the whole console output
            // into lines.
            var lastestVersion = ExecuteCmd(string.Format("samloader.exe -m {0} -r {1} checkupdate",
                _samsungRomModels.First(p => p.CurrentRom==true).Model, _samsungRomModels.First(p => p.CurrentRom == true).Region)).Split('\n');

            Trace.TraceInformation(string.Format("Get Lastest Rom Info : {0}",lastestVersion[4]));
            // The fifth output line (index 4) is returned; DownloadLatestRom splits it on '/' into
            // its PDA, CSC and modem parts.
            return lastestVersion[4];

        }

        //下载当前版本
        private string DownloadCurrentVersion(string ROMPath)
        {
            // Downloader processes already running are killed before a new attempt starts.
            KillProcess();

            if (!_samsungRomModels.Any())
            {
                return null;
            }

            var currentRom = _samsungRomModels.First(p => p.CurrentRom == true);

            if (!IsSafeArgument(currentRom.Model) || !IsSafeArgument(currentRom.Region) || !IsSafeArgument(currentRom.PDA)
                || !IsSafeArgument(currentRom.CSC) || !IsSafeArgument(currentRom.ModemCP))
            {
                return null;
            }

            Trace.TraceInformation("download rom, info: model<" + currentRom.Model + ">, region<" + currentRom.Region + ">, pda<" + currentRom.PDA + ">");
            // The folder name is the hash code of model, region and PDA joined together; for
            // example, "A", "B" and "C" give the folder "ABC".GetHashCode() under ROMPath.
            string currentPath = Path.Combine(ROMPath, (currentRom.Model + currentRom.Region + currentRom.PDA).GetHashCode().ToString());
            Trace.TraceInformation("rom save folder path: " + currentPath);
            bool reused = false;


            // The folder is searched, and a download run, only when no package name is known yet.
            if (string.IsNullOrEmpty(_tempRomName))
            {
                //Check if folder exists

                if (!Directory.Exists(currentPath))
                {
                    Directory.CreateDirectory(currentPath);
                }
                else
                {
                    if (new DirectoryInfo(currentPath).GetFiles().Length != 0)
                    {
                        foreach (var info in new DirectoryInfo(currentPath).GetFiles())
                        {
                            // Any file whose name contains ".zip.enc" is taken as a package left
                            // by an earlier run; reused records this for the failure path below.
                            if (info.Name.Contains(".zip.enc"))
                            {
                                _tempRomName = info.Name;
                                reused = true;
                                break;
                            }

                        }
                    }
                }

                if (string.IsNullOrEmpty(_tempRomName))
                {
                    // The version argument is PDA/CSC/modem/PDA. SyncCmdExcute blocks until the
                    // command exits, and _tempRomName gets set only if the tool printed a
                    // "downloading" line.
                    SyncCmdExcute(string.Format("samloader.exe -m {0} -r {1} download -v {2}/{3}/{4}/{5} -O \"{6}\"",
                        _samsungRomModels.First(p => p.CurrentRom == true).Model,
                            _samsungRomModels.First(p => p.CurrentRom == true).Region,
                        _samsungRomModels.First(p => p.CurrentRom == true).PDA,
                        _samsungRomModels.First(p => p.CurrentRom == true).CSC,
                            _samsungRomModels.First(p => p.CurrentRom == true).ModemCP,
                        _samsungRomModels.First(p => p.CurrentRom == true).PDA,
                        currentPath));
                }
            }

            if (stop)
            {
                return null;
            }

            // When the current version produced no file name, the latest version is downloaded
            // instead; that call also repoints currentPath to its own folder.
            if (string.IsNullOrEmpty(_tempRomName) && !DownloadLatestRom(ref currentPath, ROMPath))
            {
                return null;
            }


            if (string.IsNullOrEmpty(_tempRomName))
            {
                return null;
            }

            string encPath = Path.Combine(currentPath, _tempRomName);

            if (File.Exists(encPath))
            {
                // The check returns the package path on success or null on failure, and the stop
                // flag is tested again afterwards because the check can take a while.
                string decryptRom = DecryptRom(currentPath, encPath);

                if (stop)
                {
                    return null;
                }

                // A failed integrity check empties the folder; an archive left by an earlier run is
                // downloaded again with a clean state, one this call downloaded is a failure.
                if (decryptRom == null)
                {
                    if (new DirectoryInfo(currentPath).GetFiles().Length != 0)
                    {
                        foreach (var info in new DirectoryInfo(currentPath).GetFiles())
                        {
                            try
                            {
                                info.Delete();
                            }
                            catch
                            {
                                // When a delete throws, the downloader processes are killed and
                                // the delete is tried once more; a second failure propagates out
                                // of this method.
                                KillProcess();
                                info.Delete();
                            }

                        }
                    }
                    _tempRomName = null;
                    _currentPrepareRomStep = PrepareRomStep.download;
                    return reused ? DownloadCurrentVersion(ROMPath) : null;
                }

                return decryptRom;
            }


            return null;
        }

        //解密ROM
        private string DecryptRom(string currentPath, string encPath)
        {
            // No file is transformed here: the step is marked decrypt and the archive gets the
            // completeness check, which yields its path or null.
            _currentPrepareRomStep = PrepareRomStep.decrypt;
            string _romPath = Path.Combine(currentPath, _tempRomName.Substring(0, _tempRomName.Length));
            if (CheckRomCompleteness(_romPath))
            {
                return _romPath;
            }
            return null;
        }

        //最新版本ROM
        private bool DownloadLatestRom(ref string currentPath, string ROMPath)
        {
            // GetLastestVersion gives null for an empty list or unsafe arguments, and that ends
            // the fallback with false.
            string latestVersion = GetLastestVersion();
            if (string.IsNullOrEmpty(latestVersion))
            {
                return false;
            }

            // Splits the version line on '/' and trims each part, so "X1 / X2 / X3" becomes ["X1",
            // "X2", "X3"]; fewer than three parts, or an unsafe part, returns false.
            string[] tempStrArray = latestVersion.Split('/').Select(s => s.Trim()).ToArray();

            if (tempStrArray.Length < 3 || !IsSafeArgument(tempStrArray[0]) || !IsSafeArgument(tempStrArray[1]) || !IsSafeArgument(tempStrArray[2]))
            {
                return false;
            }

            RomInfo romInfo = new RomInfo();
            romInfo.Model = _samsungRomModels.First(p => p.CurrentRom == true).Model;
            romInfo.Region = _samsungRomModels.First(p => p.CurrentRom == true).Region;
            romInfo.PDA = tempStrArray[0];
            romInfo.CSC = tempStrArray[1];
            romInfo.ModemCP = tempStrArray[2];
            romInfo.CurrentRom = true;

            // Every existing entry is unflagged before the new one is appended, so the new entry
            // is now the only current one.
            _samsungRomModels.ForEach(s => s.CurrentRom = false);

            _samsungRomModels.Add(romInfo);

            // The latest version gets a readable folder "model-region-PDA" instead of a hash;
            // because currentPath is a ref parameter, the caller then looks for the package there.
            currentPath = Path.Combine(ROMPath, string.Format("{0}-{1}-{2}", _samsungRomModels.First(p => p.CurrentRom == true).Model,
                _samsungRomModels.First(p => p.CurrentRom == true).Region, _samsungRomModels.First(p => p.CurrentRom == true).PDA));
            
            //Check if folder exists
            if (!Directory.Exists(currentPath))
            {
                Directory.CreateDirectory(currentPath);
            }

            SyncCmdExcute(string.Format("samloader.exe -m {0} -r {1} download -v {2}/{3}/{4}/{5} -O \"{6}\"",
                _samsungRomModels.First(p => p.CurrentRom == true).Model,
                _samsungRomModels.First(p => p.CurrentRom == true).Region,
                _samsungRomModels.First(p => p.CurrentRom == true).PDA,
                _samsungRomModels.First(p => p.CurrentRom == true).CSC,
                _samsungRomModels.First(p => p.CurrentRom == true).ModemCP,
                _samsungRomModels.First(p => p.CurrentRom == true).PDA, currentPath));

            // True means only that the command ran; the caller decides success by whether
            // _tempRomName was set.
            return true;
        }

        /// <summary>
        /// Null and empty strings pass. Any other value must be made entirely of ASCII letters,
        /// digits, underscore and hyphen, which keeps spaces, quotes and shell operators out of the
        /// command strings built from it.
        /// </summary>
        private static bool IsSafeArgument(string value)
        {
            return value == null || Regex.IsMatch(value, @"^[A-Za-z0-9_\-]*$");
        }

        /// <summary>
        /// 执行cmd
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public static string ExecuteCmd(string cmd)
        {
            // The command is written to cmd.exe's standard input with "&exit" appended, so the
            // shell quits once the command finishes and ReadToEnd can return.
            Process p = new Process
            {
                StartInfo = { FileName = "cmd.exe", UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true }
            };
            p.Start();
            p.StandardInput.WriteLine(cmd + "&exit");
            p.StandardInput.AutoFlush = true;
            // Standard error is drained asynchronously while standard output is read, so neither
            // pipe fills and stalls the child; the error text is discarded.
            var errTask = p.StandardError.ReadToEndAsync();
            string output = p.StandardOutput.ReadToEnd();
            var error= errTask.Result;
            p.WaitForExit();
            p.Close();

            return output;
        }

        /// <summary>
        /// 快速下载命令
        /// </summary>
        /// <param name="cmd"></param>
        public void ExecuteFastCmd(string cmd)
        {
            // Runs samloader.exe directly with the given arguments and waits for it to exit,
            // without capturing any output.
            Process p = new Process
            {
                StartInfo = { FileName = "samloader.exe", UseShellExecute = false, CreateNoWindow = true, Arguments = cmd }
            };
            p.Start();
            p.WaitForExit();
            p.Close();
        }

        //执行cmd命令
        public void SyncCmdExcute(string cmd)
        {
            Trace.TraceInformation(string.Format("Samsung Cmd: {0}", cmd));
            Process p = new Process
            {
                StartInfo = { CreateNoWindow = true, FileName = "cmd.exe", UseShellExecute = false, RedirectStandardError = false }
            };
            // Output lines reach Process_OutputDataReceived as they arrive; standard error is not
            // redirected, so only standard output is parsed.
            p.OutputDataReceived += Process_OutputDataReceived;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.Start();
            // The command and then "exit" are typed into the shell, so cmd.exe ends after the
            // download command returns.
            p.StandardInput.WriteLine(cmd);
            p.StandardInput.WriteLine("exit");
            p.BeginOutputReadLine();
            // Because output is read asynchronously, the parameterless WaitForExit also waits
            // until the redirected output has been fully delivered to the handler.
            p.WaitForExit();
            p.Close();
        }

        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Data))
                return;
            // A line starting with "downloading" holds the file name after the first 12
            // characters, that is, after "downloading" and one space.
            if (e.Data.StartsWith("downloading"))
            {
                _tempRomName = e.Data.Substring(12);
            }
            else if(e.Data.Contains('/'))
            {
                // A line with a slash such as "1048576/4194304" gives current 1048576 and total
                // 4194304 bytes; if either part fails to parse as a long, nothing is raised.
                var progress = e.Data.Split('/');

                if(long.TryParse(progress[0], out _currentSize) && long.TryParse(progress[1], out _totalSize))
                {
                    ProgressEvent?.Invoke(_currentPrepareRomStep, _currentSize, _totalSize);
                }

            }

        }

        /// <summary>
        /// 下载ROM
        /// </summary>
        /// <param name="ec"></param>
        /// <param name="version"></param>
        /// <param name="romPath"></param>
        /// <returns></returns>
        public string StartDownload(EventCategory ec, string version, string romPath)
        {
            // Clears the stop flag and the per-run state, looks up candidates for the version with
            // no region, and then downloads the entry flagged current.
            stop = false;
            Reset();
            RomInfo webExistRomInfo = new RomInfo();

            var result = GetRomInfo(null, version, ref webExistRomInfo);
            return DownloadRom(ec, romPath);
        }

        public string StartDownload(EventCategory ec, RomInfo samsungRomModel, string romPath)
        {
            stop = false;
            _ec = ec;
            // The caller's entry becomes the only candidate and is flagged current; the flag is
            // set on the caller's own object.
            samsungRomModel.CurrentRom = true;
            Reset();

            _samsungRomModels = new List<RomInfo>();
            _samsungRomModels.Add(samsungRomModel);
            return DownloadRom(ec, romPath);
        }

        private void Reset()
        {
            // An empty string and null both mean "no package yet" to the IsNullOrEmpty checks in
            // the download paths.
            _tempRomName = "";
            _currentPrepareRomStep = PrepareRomStep.download;
        }

        public bool CheckVersionAvailable(string region, ref RomInfo version,ref RomInfo webExistRomInfo)
        {
            // The lookup is keyed on version.PDA and refills _samsungRomModels.
            var result = GetRomInfo(region, version.PDA, ref webExistRomInfo);

            if (!result.Any())
            {

                Trace.TraceInformation("Incorrect base version:" + version.PDA);
                if(ErrorEvent != null)
                {
                    // No match raises matchError (also reachable as NoFound or Nomal) and returns
                    // false.
                    ErrorEvent(RomGetError.matchError);
                }
                return false;
            }
            else
            {
                Trace.TraceInformation("Base version:" + version.PDA);
                // On a match, the caller's version reference is replaced with the entry flagged
                // current.
                version = _samsungRomModels.First(p => p.CurrentRom == true);
                return true;
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            // The flag is set first so that a download path returns null once its blocking call
            // comes back. The active downloader, the Samdownloader processes and the 7z processes
            // are stopped after that.
            stop = true;
            if(_samRomDownload != null)
            {
                _samRomDownload.StopDownload();
                _samRomDownload = null;
            }
            KillProcess();
            new ZIP_7z().KillProcess();
        }

        //结束进程
        public void KillProcess()
        {
            try
            {
                // Kills every process named Samdownloader; any exception is swallowed so that Stop
                // and later steps go on.
                Process[] pro = Process.GetProcessesByName("Samdownloader");
                if (pro != null && pro.Count() > 0)
                {
                    foreach (Process tempProc in pro)
                    {
                        tempProc.Kill();
                    }
                }
            }
            catch
            {
            }
        }

        public string GetRomPath(string romDir,RomInfo samsungRomModel)
        {
            // Returns the full path of the first file directly in romDir whose name ends in
            // ".zip", or null when the directory is missing or holds no such file; subfolders are
            // not searched.
            string savePath = Path.Combine(romDir);
            if (Directory.Exists(savePath))
            {
                return new DirectoryInfo(savePath).GetFiles().ToList().FirstOrDefault(p => p.FullName.EndsWith(".zip"))?.FullName;
            }

            return null;
        }

        /// <summary>
        /// 校验ROM包的完整性
        /// </summary>
        /// <param name="romPath"></param>
        /// <returns></returns>
        public bool CheckRomCompleteness(string romPath)
        {
            // Completeness decides whether a package is accepted; a false result makes both
            // download paths delete the folder's files.
            return new ZIP_7z().Completeness(romPath);
        }

        //下载ROM
        private string DownloadRom(EventCategory ec, string ROMPath)
        {
            if (!_samsungRomModels.Any())
            {
                return null;
            }

            var currentRom = _samsungRomModels.First(p => p.CurrentRom == true);

            Trace.TraceInformation("download rom, info: model<" + currentRom.Model + ">, region<" + currentRom.Region + ">, pda<" + currentRom.PDA + ">");
            // Same hash-based folder naming as DownloadCurrentVersion.
            string currentPath = Path.Combine(ROMPath, (currentRom.Model +currentRom.Region + currentRom.PDA).GetHashCode().ToString());
            Trace.TraceInformation("rom save folder path: " + currentPath);
            bool reused = false;


            if (string.IsNullOrEmpty(_tempRomName))
            {
                //Check if folder exists

                if (!Directory.Exists(currentPath))
                {
                    Directory.CreateDirectory(currentPath);
                }
                else
                {
                    if (new DirectoryInfo(currentPath).GetFiles().Length != 0)
                    {
                        foreach (var info in new DirectoryInfo(currentPath).GetFiles())
                        {
                            // A file whose name contains "fac.zip" is reused as the package; this
                            // matches the "_fac.zip" suffix given to files saved below.
                            if (info.Name.Contains("fac.zip"))
                            {
                                _tempRomName = info.Name;
                                reused = true;
                                break;
                            }
                        }
                    }
                }

                if (string.IsNullOrEmpty(_tempRomName))
                {
                    // The link lookup can take up to two tries of 150 seconds each. Its result is
                    // reported to tracking before the stop flag is checked.
                    var TempRom = CheckIsTimeOut(currentRom.Model, currentRom.Region, currentRom.PDA);

                    TracingUserAction.Instance.SubmitAction(ec, EventAction.Srs_TraceInWS, "Status:" + currentRom.PDA + "/" + TempRom);

                    if (stop)
                    {
                        return null;
                    }

                    // The handlers report progress as the download step and send errors to
                    // tracking under _ec.
                    _samRomDownload = new SamsungRomDownload();
                    _samRomDownload.progressEvent += _samRomDownload_progressEvent;
                    _samRomDownload.downloadErrorEvent += _samRomDownload_downloadErrorEvent;
                    var _savePath = Path.Combine(currentPath, "SAMFW.COM_" + currentRom.Model + "_" + currentRom.Region + "_" + currentRom.PDA+ "_fac.zip");
                    Trace.TraceInformation("start downloading Rom:" + _savePath);
                    // An empty result, "Timeout", or any text without "http" ends the run with
                    // null before the download starts.
                    if (string.IsNullOrEmpty(TempRom)||!TempRom.Contains("http"))
                    {
                        return null;
                    }
                    _samRomDownload.DownloadFile(TempRom, _savePath);
                    // A full path is stored here; the later Path.Combine returns it unchanged,
                    // because its second argument is rooted.
                    _tempRomName = _savePath;
                }
            }

            if (stop)
            {
                return null;
            }

            if (string.IsNullOrEmpty(_tempRomName))
            {
                return null;
            }

            // A reused entry holds only a file name, which is joined to the folder; a freshly
            // downloaded entry is already a full path.
            string encPath = Path.Combine(currentPath, _tempRomName);

            if (File.Exists(encPath))
            {
                Trace.TraceInformation("DownloadRom success:" + encPath);
                string decryptRom = DecryptRom(currentPath, encPath);

                if (stop)
                {
                    return null;
                }

                if (decryptRom == null)
                {
                    if (new DirectoryInfo(currentPath).GetFiles().Length != 0)
                    {
                        foreach (var info in new DirectoryInfo(currentPath).GetFiles())
                        {
                            try
                            {
                                info.Delete();
                            }
                            catch
                            {
                                // A second failed delete propagates; unlike
                                // DownloadCurrentVersion, no processes are killed before the
                                // retry.
                                info.Delete();
                            }

                        }
                    }
                    _tempRomName = null;
                    _currentPrepareRomStep = PrepareRomStep.download;
                    // Clearing the name forces a new download of a package left by an earlier run;
                    // a package this call downloaded that fails the check is a failure.
                    return reused ? DownloadRom(ec, ROMPath) : null;
                }

                return decryptRom;
            }
            return null;
        }
        private void _samRomDownload_downloadErrorEvent(string obj)
        {
            TracingUserAction.Instance.SubmitAction(_ec, EventAction.Srs_TraceFailWS, "Error:"+ obj);
        }

        private void _samRomDownload_progressEvent(long arg1, long arg2)
        {
            if (ProgressEvent != null)
            {
                // Downloader progress is always reported as the download step, whatever
                // _currentPrepareRomStep holds.
                ProgressEvent(PrepareRomStep.download, arg1, arg2);
            }
        }
        /// <summary>
        /// Fetches the link; when that gives nothing or "Timeout" it is fetched once more, unless
        /// Stop was called.
        /// </summary>
        public string CheckIsTimeOut(string model,string region,string pda)
        {
            // At most two fetches happen. The first result is kept unless it is empty or
            // "Timeout"; in that case a second fetch runs unless Stop was called, and _isRetry
            // ends false either way.
            string TempRom = "";
            if (!_isRetry)
            {
                TempRom = GetSamRomUrlByPython(model, region, pda);

                if (string.IsNullOrEmpty(TempRom) || TempRom.Equals("Timeout"))
                {
                    _isRetry = true;
                }
            }

            if(string.IsNullOrEmpty(TempRom) || TempRom.Equals("Timeout"))
            {
                if (_isRetry)
                {
                    if (!stop)
                    {
                        TempRom = GetSamRomUrlByPython(model, region, pda);
                    }
                    else
                    {
                        TempRom = "";
                    }
                    _isRetry = false;
                }
            }
            return TempRom;
        }
        public string GetSamRomUrlByPython(string model, string region, string pda)
        {
            // Arguments that fail IsSafeArgument give "", which DownloadRom treats as no link.
            if (!IsSafeArgument(model) || !IsSafeArgument(region) || !IsSafeArgument(pda))
            {
                return "";
            }

            var imgToken = new CancellationTokenSource();
            string result = "";
           
            // The fetch runs on a pool task, and the caller waits up to 150 seconds; on timeout
            // the result becomes "Timeout" and the token is cancelled.
            if (Task.Run(() =>
            {
                // The site URL has any trailing slash trimmed, and then model, region and PDA are
                // appended as path segments, for example base + "/M/R/P".
                var url = string.Format("{0}/{1}/{2}/{3}", SamsungHosts.FirmwareSiteUrl.TrimEnd('/'), model, region, pda);
                var redults = SyncCmdExcuteSamfw("samfw " + url);
                var tempstr = redults.Split('\n');
                if (tempstr.Count()> 0)
                {
                    foreach (var item in tempstr)
                    {
                        // The first line containing "download_link" wins; the "download_link :"
                        // label is stripped and the rest trimmed. If no line matches, the result
                        // stays "".
                        if (item.Contains("download_link"))
                        {
                            result = item.Replace("download_link :", "").Trim();
                            Trace.TraceInformation("download Rom url:" + result);
                            return;
                        }
                        else
                        {
                            result = "";
                        }
                    }
                }
            }, imgToken.Token).Wait(TimeSpan.FromSeconds(150)))
            {
                Trace.TraceInformation("get downloadurl not timeout");
            }
            else
            {
                result = "Timeout";
                Trace.TraceInformation("get downloadurl is timeout,get url failed");
                imgToken.Cancel();
            }
            imgToken.Dispose();
            return result;
        }
        private Process _cmd1 = null;
        /// <summary>
        /// Marks that the first fetch in CheckIsTimeOut came back empty or "Timeout", so the second
        /// fetch should run.
        /// </summary>
        private bool _isRetry = false;
        public string SyncCmdExcuteSamfw(string paramsStr)
        {
            string output = "";
            try
            {
                _cmd1 = new Process();
                // Samdownloader.exe is started from the application's base directory with the
                // given arguments; _cmd1 keeps the most recent process.
                _cmd1.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samdownloader.exe");
                _cmd1.StartInfo.Arguments = paramsStr;
                _cmd1.StartInfo.UseShellExecute = false;
                _cmd1.StartInfo.RedirectStandardInput = true;
                _cmd1.StartInfo.RedirectStandardError = true;
                _cmd1.StartInfo.RedirectStandardOutput = true;
                _cmd1.StartInfo.CreateNoWindow = true;
                _cmd1.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                _cmd1.Start();
                // Standard error is drained in the background while standard output is read in
                // full, and the error text is ignored.
                var errTask = _cmd1.StandardError.ReadToEndAsync();
                output = _cmd1.StandardOutput.ReadToEnd();
                var error = errTask.Result;
                _cmd1.WaitForExit();
                _cmd1.Close();
            }
            catch (Exception e)
            {
                // A launch failure returns the exception message as output, which the caller then
                // scans for a "download_link" line like any normal output.
                output = e.Message;
                Trace.TraceError("Access SamfwUrl exceptions:" + e.Message);
            }
            return output;
        }
    }
}
