/*
 * Restores files from the PC to an Android device over adb. The files are first gathered into a
 * per-category folder under a local cache directory and packed into one tar with bsdtar. The tar
 * is pushed to /sdcard (or to /sdcard/DCIM for photos), unpacked there with the device's tar, and
 * the temporary files are then removed on both sides. Restore chooses a default folder and calls
 * RestoreFile, which runs the stages in order and sets ProgressType before each command.
 * SyncCmdExcute feeds each command's output lines to PraseProgress, which uses ProgressType and
 * the shared counters to turn tool output into a 0–100 percentage raised through ProgressEvent.
 */
using Project.Enums.Data;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Utilities.AppTool;

namespace Service.Android.Restore
{
    public class DataRestoreToAndroid
    {

        /// <summary>
        /// Number of bsdtar output lines counted while packing; together with TotalBsdTarCount it
        /// places the pack stage between 20 and 40 percent.
        /// </summary>
        public int CurrentBsdTarProgress { get; set; }
        public int TotalBsdTarCount { get; set; }
        /// <summary>
        /// Number of entries the device's tar reports as extracted; together with TotalUnTarCount
        /// it places the unpack stage between 60 and 80 percent.
        /// </summary>
        public int CurrentUnTarProgress { get; set; }
        public int TotalUnTarCount { get; set; }
        /// <summary>
        /// Bytes the adb trace reports as written during the push, added up across lines; dividing
        /// by TotalPushByteLength (the local tar size) places the push stage between 40 and 60
        /// percent.
        /// </summary>
        public long CurrentPushByteLength { get; set; } = 0;
        public long TotalPushByteLength { get; set; }
        /// <summary>
        /// Folder being restored; PraseProgress matches output lines against this name, so
        /// RestoreFile sets it before packing starts.
        /// </summary>
        public string FolderName { get; set; }

        /// <summary>
        /// Local staging directory named RestoreAndroid under the application cache; each restore
        /// uses a subfolder named after FolderName, with FolderName.tar beside it.
        /// </summary>
        private string _TempTarPath;
        private string _SerialNumber;
        /// <summary>
        /// Prefix "adb -s &lt;serial&gt;" that sends every adb command built here to this one
        /// device.
        /// </summary>
        private string _AdbCmd;

        /// <summary>
        /// Characters that IsSafeForCommand rejects: shell operators, quotes, variable markers and
        /// line breaks, any of which would change how cmd.exe or the device shell parses the
        /// command strings.
        /// </summary>
        private static readonly char[] UnsafeCommandChars = { '&', '|', '<', '>', '^', '"', '\'', '%', ';', '`', '$', '\r', '\n' };

        /// <summary>
        /// Current stage. PraseProgress runs on the process output callbacks and picks its parsing
        /// rule from this value, so it must be set before the command for that stage starts.
        /// </summary>
        private ProgressType ProgressType { get; set; }
        /// <summary>
        /// Raised with the stage, a percentage from 0 to 100, and the fixed maximum 100.
        /// </summary>
        public event Action<ProgressType, float,int> ProgressEvent;
        public event Action<string> ErrorEvent;
        

        public DataRestoreToAndroid(string serialNumber)
        {
            CurrentUnTarProgress = 0;
            TotalUnTarCount = 0;

            _TempTarPath = ApplicationTool.GetApplicationCachePath();
            _TempTarPath = Path.Combine(_TempTarPath, "RestoreAndroid");

            _SerialNumber = serialNumber;
            _AdbCmd = string.Format("adb -s {0} ",_SerialNumber);
        }

        /// <summary>
        /// Writes a default device folder into the caller's FileData when FolderName is empty, then
        /// hands off to RestoreFile. The data argument must be a FileData, or the cast throws.
        /// Photo and BuildInCamera are the only categories restored under DCIM. Any other category
        /// returns false without raising ErrorEvent.
        /// </summary>
        public bool Restore(DataCategory dataCategory, Object data, bool copyOrMove)
        {
            if (dataCategory == DataCategory.Photo || dataCategory == DataCategory.BuildInCamera)
            {
                var fileData = (FileData)data;
                if (string.IsNullOrEmpty(fileData.FolderName))
                {
                    // With isPhoto set, this ends up as /sdcard/DCIM/Camera on the device.
                    fileData.FolderName = "Camera";
                }
                return RestoreFile(fileData, copyOrMove, true);
            }
            else if (dataCategory == DataCategory.Document)
            {
                var fileData = (FileData)data;
                if (string.IsNullOrEmpty(fileData.FolderName))
                {
                    fileData.FolderName = "Documents";
                }
                return RestoreFile(fileData, copyOrMove, false);
            }
            else if (dataCategory == DataCategory.Download)
            {
                var fileData = (FileData)data;
                if (string.IsNullOrEmpty(fileData.FolderName))
                {
                    fileData.FolderName = "Download";
                }
                return RestoreFile(fileData, copyOrMove, false);
            }
            else if (dataCategory == DataCategory.Video)
            {
                var fileData = (FileData)data;
                if (string.IsNullOrEmpty(fileData.FolderName))
                {
                    fileData.FolderName = "Movies";
                }
                return RestoreFile(fileData, copyOrMove, false);
            }
            else if (dataCategory == DataCategory.Music)
            {
                FileData fileData = (FileData)data;
                if (string.IsNullOrEmpty(fileData.FolderName))
                {
                    fileData.FolderName = "Music";
                }
                return RestoreFile(fileData, copyOrMove, false);
            }
            else if (dataCategory == DataCategory.Ringtones)
            {
                FileData fileData = (FileData)data;
                if (string.IsNullOrEmpty(fileData.FolderName))
                {
                    fileData.FolderName = "Ringtones";
                }
                return RestoreFile(fileData, copyOrMove, false);
            }
            else if (dataCategory == DataCategory.Zip)
            {
                FileData fileData = (FileData)data;
                if (string.IsNullOrEmpty(fileData.FolderName))
                {
                    fileData.FolderName = "Archives";
                }
                return RestoreFile(fileData, copyOrMove, false);
            }
            else if (dataCategory == DataCategory.App)
            {
                FileData fileData = (FileData)data;
                if (string.IsNullOrEmpty(fileData.FolderName))
                {
                    fileData.FolderName = "Apks";
                }
                return RestoreFile(fileData, copyOrMove, false);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true for null, or for text that contains none of UnsafeCommandChars; a null
        /// FolderName therefore passes this check.
        /// </summary>
        private static bool IsSafeForCommand(string value)
        {
            return value == null || value.IndexOfAny(UnsafeCommandChars) < 0;
        }

        /// <summary>
        /// Runs the whole pipeline synchronously on the calling thread and returns true once every
        /// step has run. It returns false only when one of the two input checks fails. The exit
        /// codes of the commands are not checked.
        /// </summary>
        private bool RestoreFile(FileData fileData, bool copyOrMove, bool isPhoto)
        {
            // Because && binds tighter than ||, the input is refused when it is null, or when it
            // has neither a FilePath nor any children.
            if (fileData == null || fileData.FilePath == null && fileData.GetChilds().Count == 0)
            {
                ErrorEvent?.Invoke("data is null or empty!");
                return false;
            }

            // Both values are placed inside cmd.exe and device-shell command strings below, so
            // they are checked before any file is touched.
            if (!IsSafeForCommand(fileData.FolderName) || !IsSafeForCommand(this._SerialNumber))
            {
                ErrorEvent?.Invoke("folder name or serial number contains invalid characters!");
                return false;
            }

            // The number of children serves as the expected count of entries for the pack and
            // unpack progress ratios.
            this.TotalUnTarCount = fileData.GetChilds().Count;

            this.ProgressType = Service.Android.Restore.ProgressType.CopyFileToTemp;

            // With no children, the single file at FilePath is staged; otherwise each child's
            // FilePath is staged into the same folder.
            if (fileData.GetChilds().Count == 0)
            {
                this.CopyOrMoveFile(copyOrMove, fileData.FolderName, fileData);
                this.ProgressEvent?.Invoke(this.ProgressType, 0.2f * 100f, 100);
            }
            else
            {
                var childs = fileData.GetChilds();
                for (var i = 0; i < childs.Count; i++)
                {
                    this.CopyOrMoveFile(copyOrMove, fileData.FolderName, childs[i]);
                    var value = (float)i;
                    // Progress is reported after each file, scaled into 0–20. For example, with 5
                    // children, i = 0..4 gives 0, 4, 8, 12 and 16.
                    this.ProgressEvent?.Invoke(this.ProgressType, (float)value / childs.Count * 0.2f * 100f, 100);
                }
            }

            this.ProgressType = Service.Android.Restore.ProgressType.PackToTar;
            this.TotalBsdTarCount = fileData.GetChilds().Count;

            this.FolderName = fileData.FolderName;
            // Running from the staging directory makes every entry in the tar start with
            // FolderName/. PraseProgress relies on this prefix for both the pack lines ("a
            // FolderName...") and the unpack lines.
            this.SyncCmdExcute(string.Format("cd \"{0}\" && bsdtar.exe cvf \"{1}.tar\" \"{1}\"", this._TempTarPath, fileData.FolderName));

            // The tar's size on disk is the total that push progress is measured against.
            this.TotalPushByteLength = new FileInfo(string.Format("{0}/{1}.tar", this._TempTarPath, fileData.FolderName)).Length;
            this.ProgressEvent?.Invoke(this.ProgressType, 0.4f * 100f, 100);
            this.ProgressType = Service.Android.Restore.ProgressType.SendToPhone;

            // ADB_TRACE=rwx makes adb print the trace lines that PraseProgress reads to measure
            // the push. The tar lands in /sdcard/ or /sdcard/DCIM/.
            this.SyncCmdExcute(string.Format("set ADB_TRACE=rwx && {0} push -p \"{1}/{2}.tar\" /sdcard/{3}", 
                this._AdbCmd, 
                this._TempTarPath, 
                fileData.FolderName, 
                isPhoto ? "DCIM/" : ""));

            this.ProgressEvent?.Invoke(this.ProgressType, 0.6f * 100f, 100);

            this.ProgressType = Service.Android.Restore.ProgressType.UnTarPhone;

            // The placeholders are out of order on purpose: {2} is the directory and {1} is the
            // folder name. The tar is extracted where it was pushed, which produces
            // /sdcard/[DCIM/]FolderName/...
            this.SyncCmdExcute(string.Format("set ADB_TRACE=0 && {0} shell \"cd /sdcard/{2} && tar xvf '{1}.tar'\"", 
                this._AdbCmd,
                fileData.FolderName, 
                isPhoto ? "DCIM/" : ""));
            this.ProgressEvent?.Invoke(this.ProgressType, 0.8f * 100f, 100);
           
            // ExecuteCmd is used for this step and for the device cleanup, because their output is
            // not parsed for progress.
            this.ExecuteCmd(string.Format("{0} shell am broadcast android.intent.action.MEDIA_MOUNTED", this._AdbCmd));
            this.ProgressEvent?.Invoke(this.ProgressType, 0.9f * 100f, 100);

            this.ProgressType = Service.Android.Restore.ProgressType.DeleteFile;
            // Removes the pushed tar from the device; the extracted files stay in place.
            this.ExecuteCmd(string.Format("{0} shell \"cd /sdcard/{1} && rm -rvf '{2}.tar'\"", 
                this._AdbCmd, 
                isPhoto ? "DCIM/" : "", 
                fileData.FolderName));

            this.ProgressEvent?.Invoke(this.ProgressType, 0.95f * 100f, 100);
            this.DeleteTmpFiles(fileData);
            this.ProgressEvent?.Invoke(this.ProgressType, 1 * 100f, 100);
            return true;
        }

        /// <summary>
        /// Deletes the staged copies (found by file name only) and the local tar, but leaves the
        /// staging folder itself. Files that are already gone are skipped.
        /// </summary>
        private void DeleteTmpFiles(FileData fileData)
        {
            if (fileData.GetChilds().Count > 0)
            {
                foreach (var data in fileData.GetChilds())
                {
                    var file = new FileInfo(data.FilePath);
                    var tempFile = Path.Combine(this._TempTarPath, fileData.FolderName, file.Name);
                    if (new FileInfo(tempFile).Exists)
                    {
                        new FileInfo(tempFile).Delete();
                    }
                }
            }
            else
            {
                var file = new FileInfo(fileData.FilePath);
                var tempFile = Path.Combine(this._TempTarPath, fileData.FolderName, file.Name);
                if (new FileInfo(tempFile).Exists)
                {
                    new FileInfo(tempFile).Delete();
                }
            }

            var tar = Path.Combine(this._TempTarPath, string.Format("{0}.tar", fileData.FolderName));
            if (new FileInfo(tar).Exists)
            {
                new FileInfo(tar).Delete();
            }

        }

        private FileInfo CopyOrMoveFile(bool copyOrMove,string folderName, FileData fileData)
        {
            var file = new FileInfo(fileData.FilePath);
            var tempFile = Path.Combine(this._TempTarPath, folderName, file.Name);
            // Creates the per-folder staging directory the first time it is needed.
            if (!new FileInfo(tempFile).Directory.Exists)
            {
                new FileInfo(tempFile).Directory.Create();
            }

            // A staged file with the same name is kept as it is, so of two children that share a
            // file name, only the first is packed.
            if (new FileInfo(tempFile).Exists)
            {
                ///文件已刻存在
                return file;
            }

            if (copyOrMove)
            {
                file.CopyTo(tempFile);
            }
            else
            {
                file.MoveTo(tempFile);
            }

            file = new FileInfo(tempFile);
            return file;
        }

        /// <summary>
        /// Runs the command through cmd.exe and blocks until it ends; stderr is drained while stdout
        /// is read.
        /// </summary>
        public string ExecuteCmd( string cmd)
        {
                
                Process p = new Process();
                p.StartInfo.FileName = "cmd.exe";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;
                p.Start();
                // "& exit" closes the shell whether or not the command succeeds.
                p.StandardInput.WriteLine(cmd + " & exit");
                p.StandardInput.AutoFlush = true;
                var errTask = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                string error = errTask.Result;
            
                p.WaitForExit();
                p.Close();
                // stdout is logged as information and stderr as an error, and the error entry is
                // written even when stderr is empty.
                Trace.TraceInformation(output);
                Trace.TraceError(error);
                return output;
        }

        /// <summary>
        /// Starts cmd.exe with the command and blocks until it ends. Every stdout and stderr line
        /// is passed to PraseProgress as it arrives, using whatever ProgressType is current at that
        /// moment.
        /// </summary>
        public void SyncCmdExcute(string cmd)
        {
            Trace.TraceInformation($"restore android cmd: {cmd}");
            
            Process p = new Process();
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardError = true;

            p.OutputDataReceived += new DataReceivedEventHandler(Process_OutputDataReceived);
            p.ErrorDataReceived += new DataReceivedEventHandler(Process_ErrorDataReceived);

            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;

            p.Start();
            p.StandardInput.WriteLine(cmd + " & exit");
            // Line reading can only begin after Start; the callbacks also fire once with null Data
            // when a stream ends, which PraseProgress ignores.
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            p.WaitForExit();
            p.Close();
        }

        private void Process_ErrorDataReceived(object sender,DataReceivedEventArgs e)
        {
            PraseProgress(e.Data);
        }

        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            PraseProgress(e.Data);
        }
        /// <summary>
        /// Turns one output line into a percentage for the current stage. Lines that match nothing,
        /// including null, are ignored, and other stages produce no progress here.
        /// </summary>
        private void PraseProgress(string data)
        {
            ///unTar
            if (ProgressType == ProgressType.UnTarPhone)
            {

                // Each line beginning with FolderName/ counts as one extracted entry. For example,
                // with TotalUnTarCount = 4, successive lines give 65, 70, 75 and 80.
                if (data != null && data.StartsWith(this.FolderName + "/"))
                {
                    this.CurrentUnTarProgress = this.CurrentUnTarProgress + 1;
                    var unTarprogress = (float)this.CurrentUnTarProgress / (float)this.TotalUnTarCount * 20f;

                    unTarprogress += 60f;

                    this.ProgressEvent?.Invoke(this.ProgressType, unTarprogress, 100);
                }
            }
            ///发送到手机
            else if (ProgressType == ProgressType.SendToPhone)
            {

                if (data != null &&
                    data.Contains("[truncated]") &&
                    data.Contains("writex") &&
                    data.Contains("DATA"))
                {
                    // The byte count comes from the "len=" token of a matching trace line. For
                    // example, len=65536 against a 1,310,720-byte tar adds 65536 / 1310720 × 20 =
                    // 1, so the progress reported is 41.
                    var len = data.Split(' ').FirstOrDefault(s => s.StartsWith("len="));
                    if (len != null)
                    {
                        // int.Parse throws if the text after '=' is not a plain integer.
                        var value = int.Parse(len.Split('=')[1]);

                        CurrentPushByteLength += value;
                        var progress = (float)this.CurrentPushByteLength / (float)this.TotalPushByteLength * 20f;

                        progress += 40f;
                        this.ProgressEvent?.Invoke(this.ProgressType, progress, 100);
                    }
                }
            }
            else if (ProgressType == ProgressType.PackToTar)
            {
                // Each bsdtar line beginning with "a " and the folder name counts as one packed
                // entry, placed between 20 and 40 percent.
                if (data != null && data.StartsWith($"a {this.FolderName}"))
                {
                    this.CurrentBsdTarProgress = this.CurrentBsdTarProgress + 1;
                    var progress = (float)this.CurrentBsdTarProgress / (float)this.TotalBsdTarCount * 20f;

                    progress += 20f;

                    this.ProgressEvent?.Invoke(this.ProgressType, progress, 100);
                }
            }
            
        }

    }
}
