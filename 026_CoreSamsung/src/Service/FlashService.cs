/*
 * Prepares a firmware package and flashes it through an external Flash.Shell tool run via cmd.exe.
 * ExtractRom unpacks the ROM archive into a folder beside it, and StartFlash takes that folder. In
 * normal mode StartFlash passes the AP, BL, CP and CSC files to Flash.Shell. In repair mode it
 * unpacks the AP archive, copies its images except userdata ones into a cache folder, repacks them
 * as AP.tar and flashes only that. Progress and results reach callers through ProgressEvent and
 * CompleteEvent, and the shared stop flag, set by Stop or a failed extraction and cleared by Init,
 * makes StartFlash fail at once until Init runs again.
 */
using Core.Samsung.Interface;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Utilities.AppTool;
using Utilities.ZIP_7z;
using Core.Samsung.Model;

namespace Core.Samsung.Service
{
    public class FlashService : IFlashRomService
    {
        public event Action<string, bool> DeviceConnectEvent;

        /// <summary>
        /// Arguments are the step, a maximum and a current value; the extract and pack steps pass
        /// 100 as the maximum, while flashing passes the size reported by Flash.Shell.
        /// </summary>
        public event Action<FlashStep, double, double> ProgressEvent;

        /// <summary>
        /// Raised with false when a step fails, when the stop flag is seen, or when repair finds no
        /// userdata; raised with true once Flash.Shell has returned.
        /// </summary>
        public event Action<bool> CompleteEvent;

        /// <summary>
        /// 停止
        /// </summary>
        private bool stop = false;

        /// <summary>
        /// Set from the last "MaxSize-&gt;" line of Flash.Shell output and never cleared here, so a
        /// later run starts with the previous run's value until a new one arrives.
        /// </summary>
        private double _totalSize = 0;

        /// <summary>
        /// 解压ROM包
        /// </summary>
        /// <param name="zipPath"></param>
        /// <returns></returns>
        public string ExtractRom(string zipPath)
        {
            string extractPath = null;
            // A zero-of-zero report marks the start of extraction before any 7z progress arrives.
            ProgressEvent?.Invoke(FlashStep.Extract, 0, 0);

            try
            {
                FileInfo filePath = new FileInfo(zipPath);
                if (!filePath.Exists)
                {

                    // A missing archive yields an empty path without raising CompleteEvent, so
                    // StartFlash then fails on the directory check.
                    return string.Empty;
                }

                ZIP_7z zip_7z = new ZIP_7z();
                string romParent = Path.GetDirectoryName(zipPath);
                //设置解压位置
                extractPath = romParent;

                // The parent of an existing file normally exists, so in practice this branch
                // clears old .tar and .md5 files from the archive's folder.
                if (!Directory.Exists(extractPath))
                {
                    Directory.CreateDirectory(romParent);
                }
                else
                {
                    DirectoryInfo info = new DirectoryInfo(extractPath);
                    foreach (FileInfo file in info.GetFiles())
                    {
                        if (file.Name.EndsWith(".tar") || file.Name.EndsWith(".md5"))
                        {
                            try
                            {
                                file.Delete();
                            }
                            catch
                            {
                                // A delete failure is taken as a file still held by a running 7z
                                // process, which is killed before one retry; a second failure
                                // falls to the outer catch.
                                zip_7z.KillProcess();
                                file.Delete();
                            }
                        }
                    }
                }
                zip_7z.ProgressEvent += Zip_7z_ProgressEvent;
                // The archive is unpacked into a sibling folder named after it, e.g. C:\rom\X.zip
                // goes to C:\rom\X, and StartFlash expects that folder as its path.
                extractPath = romParent + "\\" + Path.GetFileNameWithoutExtension(zipPath);
                zip_7z.DeCompress(zipPath, extractPath, 1);
                ProgressEvent?.Invoke(FlashStep.Extract, 100, 100);
            }
            catch
            {
                // Setting stop here makes a following StartFlash call fail at once; the returned
                // path may still be non-empty.
                stop = true;
                CompleteEvent?.Invoke(false);
            }

            return extractPath;
        }

        private void Zip_7z_ProgressEvent(double value)
        {
             ProgressEvent?.Invoke(FlashStep.Extract, 100,value);
        }

        private void APDeCompressEvent(double obj)
        {
            ProgressEvent?.Invoke(FlashStep.ExtractAP, 100, obj);
        }


        private void APCompressEvent(double obj)
        {
            ProgressEvent?.Invoke(FlashStep.BaleAP, 100, obj);
        }

        /// <summary>
        /// Compresses the whole temp folder into AP.tar inside that same folder, killing any
        /// lingering 7z process first so the new run can start.
        /// </summary>
        private void BaleNewAp(ZIP_7z zip_7z, DirectoryInfo dir,out string newAPTar, out bool success)
        {
            zip_7z.KillProcess();
            newAPTar = Path.Combine(dir.FullName, "AP.tar");
            zip_7z.ProgressEvent += APCompressEvent;
            // The result of Compress decides whether StartFlash flashes or reports failure.
            success = zip_7z.Compress(dir.FullName, newAPTar, 1);
            zip_7z.ProgressEvent -= APCompressEvent;
            Trace.TraceInformation(string.Format("Bale New Ap {0}", newAPTar));
        }

        private DirectoryInfo CopyImgToTemp(string ap)
        {
            // The temp folder lives in the application cache and is reused, so its old contents
            // are cleared first.
            DirectoryInfo tempAP = new DirectoryInfo(Path.Combine(ApplicationTool.GetApplicationCachePath(),"TempAP"));
            if (!tempAP.Exists)
            {
                tempAP.Create();
            }
            else
            {
                if (tempAP.GetFiles().Length > 0)
                {
                    foreach (FileInfo file in tempAP.GetFiles())
                    {
                        try
                        {
                            file.Delete();
                        }
                        catch
                        {
                            new ZIP_7z().KillProcess();
                            file.Delete();
                        }
                    }

                    foreach (DirectoryInfo dir in tempAP.GetDirectories())
                    {
                        try
                        {
                            foreach (FileInfo file in dir.GetFiles())
                            {
                                try
                                {
                                    file.Delete();
                                }
                                catch
                                {
                                    // Files in subfolders are not retried after the kill, and the
                                    // subfolders themselves are kept.
                                    new ZIP_7z().KillProcess();
                                }
                            }
                        }
                        catch
                        {
                            new ZIP_7z().KillProcess();
                        }
                    }
                }
            }

            // The AP's unpack folder is the AP path cut at the first dot in its file name, e.g.
            // C:\rom\X\AP_A.tar.md5 gives C:\rom\X\AP_A, the same folder ExtractAp filled.
            foreach (FileInfo file in new DirectoryInfo(ap.Substring(0, ap.IndexOf(".", ap.Length - Path.GetFileName(ap).Length))).GetFiles())
            {
                // Only top-level files are filtered; userdata images are left out so the repacked
                // AP flashes without them.
                if (!file.Name.Contains("userdata"))
                {
                    file.CopyTo(Path.Combine(tempAP.FullName, file.Name));
                    Trace.TraceInformation(string.Format("Copy Img To Temp {0}", file.Name));
                }
            }
            foreach (DirectoryInfo dir in new DirectoryInfo(ap.Substring(0, ap.IndexOf(".", ap.Length - Path.GetFileName(ap).Length))).GetDirectories())
            {
                foreach (FileInfo file in dir.GetFiles())
                {

                    // Each subfolder is recreated under the temp folder before its files are
                    // copied; creating one that already exists does nothing.
                    new DirectoryInfo(Path.Combine(tempAP.FullName, dir.Name)).Create();
                    file.CopyTo(Path.Combine(tempAP.FullName, dir.Name, file.Name));
                    Trace.TraceInformation(string.Format("Copy Img To Temp {0}", file.Name));

                }
            }
            return tempAP;
        }

        /// <summary>
        /// Unpacks the AP archive into a folder beside it, forwarding 7z progress as ExtractAP for
        /// the duration, and returns the archive path.
        /// </summary>
        private string ExtractAp(List<FileInfo> files, ZIP_7z zip_7z)
        {
            zip_7z.ProgressEvent += APDeCompressEvent;
            string ap = GetRomPath(files, "AP_");
            // If no AP or fallback file is found, ap is null and this throws, which StartFlash's
            // catch turns into a failed completion.
            DirectoryInfo dir = new DirectoryInfo(ap.Substring(0, ap.IndexOf(".", ap.Length - Path.GetFileName(ap).Length)));
            if (dir.Exists && dir.GetFiles().Length > 0)
            {
                foreach (FileInfo file in dir.GetFiles())
                {
                    try
                    {
                        file.Delete();
                    }
                    catch
                    {
                        zip_7z.KillProcess();
                        file.Delete();
                    }
                }
            }

            zip_7z.DeCompress(ap, dir.FullName, 1);
            zip_7z.ProgressEvent -= APDeCompressEvent;
            Trace.TraceInformation(string.Format("Extract Ap {0}", ap));
            return ap;
        }

        /// <summary>
        /// Picks the first file whose name starts with key, then falls back in order to ALL_, then
        /// a name containing _HOME.tar, then PLATFORM_, returning null only when none match; a
        /// combined package therefore answers for every key.
        /// </summary>
        private string GetRomPath(List<FileInfo> files, string key)
        {
            FileInfo fileInfo = files.FirstOrDefault(t => t.Name.StartsWith(key));
            if (fileInfo == null)
            {
                fileInfo = files.FirstOrDefault(t => t.Name.StartsWith("ALL_"));
            }

            if (fileInfo == null)
            {
                fileInfo = files.FirstOrDefault(t => t.Name.Contains("_HOME.tar"));
            }

            if (fileInfo == null)
            {
                fileInfo = files.FirstOrDefault(t => t.Name.StartsWith("PLATFORM_"));
            }

            if (fileInfo == null)
            {
                return null;
            }
            return fileInfo.FullName;
        }

        public void StartFlash(string path, bool repair, bool erase = false)
        {
            if (stop)
            {
                CompleteEvent?.Invoke(false);
                return;
            }

            Trace.TraceInformation(string.Format("ROM Zip {0}", path));
            DirectoryInfo romDir = new DirectoryInfo(path);
            if (!romDir.Exists)
            {
                Trace.TraceError("Extract rom failed.");
                CompleteEvent?.Invoke(false);
                return;
            }

            // Only top-level files of the unpacked ROM folder are searched.
            List<FileInfo> files = romDir.GetFiles().ToList();
            if (repair)
            {
                try
                {
                    bool hasUserdata = false;
                    // Because of the fallbacks in GetRomPath, an ALL_, _HOME.tar or PLATFORM_ file
                    // also counts as userdata being present.
                    hasUserdata = GetRomPath(files, "USERDATA_") != null;
                    ZIP_7z zip_7z = new ZIP_7z();
                    string ap = ExtractAp(files, zip_7z);
                    // Stop kills the 7z process, so a stopped extraction returns here and the flag
                    // is checked before going on.
                    if (stop)
                    {
                        CompleteEvent?.Invoke(false);
                        return;
                    }

                    ProgressEvent?.Invoke(FlashStep.ExtractAP, 100, 100);
                    FileInfo[] apFiles = new DirectoryInfo(ap.Substring(0, ap.IndexOf(".", ap.Length - Path.GetFileName(ap).Length))).GetFiles();
                    if (!hasUserdata)
                    {
                        // Without a separate USERDATA_ file, the unpacked AP images are searched
                        // for a userdata image instead.
                        hasUserdata = apFiles.Any(o => o.Name.Contains("userdata"));
                        foreach (FileInfo file in apFiles)
                        {
                            if (file.Name.Contains("userdata"))
                            {
                                hasUserdata = true;
                            }
                        }
                    }

                    // Repair requires a userdata image somewhere, otherwise nothing is flashed.
                    if (!hasUserdata)
                    {
                        CompleteEvent?.Invoke(false);
                        return;
                    }


                    DirectoryInfo dir = CopyImgToTemp(ap);
                    if (stop)
                    {
                        CompleteEvent?.Invoke(false);
                        return;
                    }
                    BaleNewAp(zip_7z, dir, out string newAP, out bool success);
                    if (stop)
                    {
                        CompleteEvent?.Invoke(false);
                        return;
                    }

                    ProgressEvent?.Invoke(FlashStep.BaleAP, 100, 100);
                    if (success)
                    {
                        // Only the rebuilt AP.tar is passed, so BL, CP and CSC are not flashed in
                        // repair mode.
                        SyncCmdExcute($"Flash.Shell \"{newAP}\"");
                        // Clears any Flash.Shell process still alive after cmd.exe has exited.
                        KillProcess();
                        CompleteEvent?.Invoke(true);
                    }
                    else
                    {
                        CompleteEvent?.Invoke(false);
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceError("Flash rom failed:" + e.Message);
                    CompleteEvent?.Invoke(false);
                }
            }
            else
            {
                // A missing part with no fallback is null and is written as an empty quoted
                // argument; with an ALL_ package the same file may be passed more than once.
                string ap = GetRomPath(files, "AP_");
                string bl = GetRomPath(files, "BL_");
                string csc = GetRomPath(files, "CSC_");
                string cp = GetRomPath(files, "CP_");
                SyncCmdExcute($"Flash.Shell \"{ap}\" \"{bl}\" \"{cp}\" \"{csc}\"");
                KillProcess();
                // Completion is reported as success whatever Flash.Shell did.
                CompleteEvent?.Invoke(true);
            }
        }

        /// <summary>
        /// Runs the command in a hidden cmd.exe and blocks until it ends; progress is parsed from
        /// standard output by Process_OutputDataReceived.
        /// </summary>
        public void SyncCmdExcute(string cmd)
        {
            Trace.TraceInformation(string.Format("Samsung Cmd: {0}",cmd));
            Process process = new Process();
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.FileName = "cmd.exe"; //设置程序名           
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardError = true;
            process.OutputDataReceived += Process_OutputDataReceived;
            process.StartInfo.RedirectStandardInput = true;//重定向输入
            process.StartInfo.RedirectStandardOutput = true;
            process.Start();
            process.StandardInput.WriteLine(cmd);
            // Writing exit after the command makes cmd.exe quit once the command returns, which
            // lets WaitForExit end.
            process.StandardInput.WriteLine("exit");
            process.BeginOutputReadLine();//开始异步读取
            // Error output is read asynchronously, but no handler is attached to it.
            process.BeginErrorReadLine();
            process.WaitForExit();
            process.Close();
        }

        /// <summary>
        /// Runs on output-reading threads for each line; a null Data marks the end of output.
        /// </summary>
        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null && e.Data.StartsWith("MaxSize->"))
            {
                _totalSize = double.Parse(e.Data.Replace("MaxSize->", ""));
            }

            // CurrentSize lines are reported only after a MaxSize line has set a positive total,
            // e.g. "MaxSize->500" then "CurrentSize->120" raises FlashRom with 500 and 120.
            if (_totalSize > 0)
            {
                if (e.Data != null && e.Data.Contains("CurrentSize->"))
                {
                   ProgressEvent?.Invoke(FlashStep.FlashRom, _totalSize, double.Parse(e.Data.Replace("CurrentSize->", "")));
                }
            }

        }

        /// <summary>
        /// Killing the 7z process stops a running extraction or packing, and the stop flag makes
        /// StartFlash give up at its next check.
        /// </summary>
        public void Stop()
        {
            stop = true;
            ZIP_7z zip_7z = new ZIP_7z();
            zip_7z.KillProcess();
        }

        /// <summary>
        /// Must be called before a new attempt after Stop or a failed extraction, since the flag
        /// stays set otherwise.
        /// </summary>
        public void Init()
        {
            stop = false;
            ZIP_7z zip_7z = new ZIP_7z();
            zip_7z.KillProcess();
        }

        /// <summary>
        /// Kills every process named Flash.Shell; any error, such as a process already gone, is
        /// swallowed.
        /// </summary>
        public void KillProcess()
        {
            try
            {
                Process[] process = Process.GetProcessesByName("Flash.Shell");
                if (process != null && process.Count() > 0)
                {
                    foreach (Process p in process)
                    {
                        p.Kill();
                    }
                }
            }
            catch
            {
                // ignored
            }
        }
    }
}
