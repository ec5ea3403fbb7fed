/*
 * Base class for a job that syncs media to a device held in currPod, a ZenteVan. Hosts subscribe
 * to its public events for progress, errors, passcode prompts, cancellation and completion, and
 * subclasses raise those events through the protected On* methods. startProgress runs a job: it
 * records the current thread, refreshes device capacity when CtrType is None, then calls the
 * subclass's PrepareData and, if that returns true, StartTransfer. Every failure path,
 * cancellation and Dispose ends in EndSync, which stops CalculateTimer and ends the device sync.
 * The speed and time estimates come from shared counters that CalculateFileSize,
 * OnFileCopyProgress and CalculateTimer_Elapsed update together.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IPhoneConnector;
using GarviVo.Parsers.iTunesDB;
using System.IO;
using System.Management;
using GarviVo.Transfer.Util;
using System.Timers;

namespace GarviVo.Transfer.MediaTrans
{
    public abstract class AbstractProgress : IDisposable
    {
        public delegate void FileProgressMessageHandler(string messID, params object[] parms);

        public delegate void FileErrorMessageHandler(string messID, params object[] parms);

        public delegate void SyncCigErrorMsgHandler(int errorCode);

        /// <summary>
        /// Receives the device object itself, so the handler can prompt for that device's passcode.
        /// </summary>
        public delegate void InputPassCodeMessageHandler(ZenteVan zentevan);

        public delegate void FileTotalProgressMessageHandler(string messID, params object[] parms);

        /// <summary>
        /// Handlers get parms as a two-element array: OnFileProgressCompleteEvent packs it as {
        /// closeflag, original parms array }.
        /// </summary>
        public delegate void FileProgressCompleteHandle(string messID, params object[] parms);

        public delegate void StartProgressHandler();

        public delegate void ProgressValueHandler(long transVal);

        public delegate void ProgressFileNameHandler(string fileName);
        /// <summary>
        /// 线程执行时要调用方法
        /// </summary>
        public delegate void ProgressThreadHanlder();
        /// <summary>
        /// 取消传送
        /// </summary>
        public delegate void CancelSyncHandler();
        /// <summary>
        /// 创建曲目时，完成一定数量时触发事件
        /// </summary>
        public delegate void TrackCreateCompletedHandler(object completeObj);

        /// <summary>
        /// 曲目补丁时，若文件已经存在，则电脑端提示是否确定覆盖文件
        /// </summary>
        /// <param name="IsExist">是否存在</param>
        public delegate void TrackFileIsExistHandler(bool IsExist, int TrackId);

        public delegate void CurrentTransferTypeHandler(string typeName);

        public event FileProgressMessageHandler FileProgressMessageEvent;

        public event FileErrorMessageHandler FileErrorMessageEvent;

        public event SyncCigErrorMsgHandler SyncCigErrorMsgEvent;

        public event InputPassCodeMessageHandler InputPassCodeMessageEvent;

        public event FileTotalProgressMessageHandler FileTotalProgressMessageEvent;

        public event FileProgressCompleteHandle FileProgressCompleteEvent;

        public event StartProgressHandler StartProgressEvent;

        public event ProgressValueHandler ProgressValueEvent;

        public event ProgressFileNameHandler ProgressFileNameEvent;

        /// <summary>
        /// 取消传送
        /// </summary>
        public event CancelSyncHandler CancelSyncEvent;

        public event TrackCreateCompletedHandler TrackCreateCompletedEvent;

        public event TrackFileIsExistHandler TrackFileIsExistEvent;

        public event CurrentTransferTypeHandler CurrentTransferTypeEvent;

        /// <summary>
        /// The count is a double and is passed through unchanged by OnTransferFileCountEvent; its
        /// delegate type is declared just below.
        /// </summary>
        public event TransferFileCountHandler TransferFileCountEvent;

        public delegate void TransferFileCountHandler(double transCount);

        /// <summary>
        /// When this is None, startProgress refreshes device capacity before preparing data;
        /// CleanTransferData sets it back to None.
        /// </summary>
        public SyncCtrType CtrType = SyncCtrType.None;

        /// <summary>
        /// Keyed by media type name, with each key added at most once by CheckImportFileType;
        /// CleanTransferData clears it.
        /// </summary>
        public Dictionary<string, MediaType> OperateTypeDict = new Dictionary<string, MediaType>();

        /// <summary>
        /// EndSync, SyncCancel and RefreshDeviceCapacity null-check this field, but
        /// CheckSupportMediaType reads currPod.DeviceInfo directly, so it must be set before that
        /// method is called.
        /// </summary>
        public ZenteVan currPod;

        /// <summary>
        /// Cancellation flag set by SyncCancel, CancelTransfer and OnSyncCancelled; nothing in this
        /// class sets it back to false.
        /// </summary>
        protected bool threadBreak;

        public bool ThreadBreak
        {
            get { return threadBreak; }
        }

        protected string SourceIdentify;

        protected string DesIdentify;

        /// <summary>
        /// Starts non-signaled; each Set releases one waiting thread and then resets itself.
        /// </summary>
        public AutoResetEvent detailCollectedEvent = new AutoResetEvent(false);

        /// <summary>
        /// Set by startProgress to the thread that calls it; no new thread is created here.
        /// </summary>
        protected Thread threadHandle;

        protected ToolsHelper.RegisterInfo.SoftwareInfo software;
        public bool  IsDo=true;
        #region 计算传送速度

        /// <summary>
        /// EndSync stops this timer; CleanTransferData disposes it and sets it to null.
        /// </summary>
        public System.Timers.Timer CalculateTimer;

        /// <summary>
        /// Grows by each file size passed to a CalculateFileSize overload; OnFileCopyProgress
        /// divides it by TransferRate to estimate TotalTime.
        /// </summary>
        protected long transTotalSize;         //传送数据总大小

        protected long currentFileSize;        //当前文件总大小

        protected long currentFileCopidSize;   //当前文件已经传送的大小

        /// <summary>
        /// Sum of the byteCopy values reported to OnFileCopyProgress across all files.
        /// </summary>
        protected long CopidByte;              //已经传送的大小

        /// <summary>
        /// Advanced by 0.01 on each timer tick, so it counts ticks in hundredths rather than
        /// measured clock time.
        /// </summary>
        protected double TakeTime;               //已经花费的时间

        protected long TotalTime;             //总花费的时间

        protected double TransferRate;           //传送速度

        protected double CurrentItem;            //当前文件次序

        protected double TotalItem;              //总共文件数

        #endregion

        /// <summary>
        /// 更新容量
        /// </summary>
        private void RefreshDeviceCapacity()
        {
            if (currPod != null)
                currPod.RefreshTotalDataAvailable();
        }

        /// <summary>
        /// 计算文件传送速度
        /// </summary>
        protected void CalculateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The rate is bytes per unit of TakeTime, computed before this tick's increment.
            // Example: CopidByte 5,000,000 and TakeTime 2.5 give 2,000,000. The zero guard keeps
            // the first tick at 0 instead of dividing by zero.
            if (TakeTime > 0)
            {
                TransferRate = (double)CopidByte / TakeTime;
            }
            else
            {
                TransferRate = 0;
            }
            TakeTime += 0.01;
        }


        #region 计算文件预计耗时

        /// <summary>
        /// A path that does not exist leaves both currentFileSize and transTotalSize unchanged. If
        /// the length cannot be read, the file counts as 0 bytes.
        /// </summary>
        protected void CalculateFileSize(string path)
        {
            long fileLength = 0;

            if (File.Exists(path))
            {
                try
                {
                    FileInfo info = new FileInfo(path);

                    fileLength = info.Length;
                }
                catch
                {
                    fileLength = 0;

                }
                currentFileSize = fileLength;
                transTotalSize = transTotalSize + currentFileSize;
            }
        }

        protected void CalculateFileSize(long fileSize)
        {
            currentFileSize = fileSize;

            transTotalSize = transTotalSize + currentFileSize;
        }

        /// <summary>
        /// The uint size widens to long, so large values keep their full range in the running
        /// total.
        /// </summary>
        protected void CalculateFileSize(uint fileSize)
        {
            currentFileSize = fileSize;

            transTotalSize = transTotalSize + currentFileSize;
        }
        #endregion

        /// <summary>
        /// Maps the int to a MediaType and returns the matching DeviceInfo capability flag.
        /// VideoPodcast needs both podcast and video support. Any type not listed, such as Photo,
        /// PhotoVideo, App or VoiceMemo, returns false.
        /// </summary>
        protected bool CheckSupportMediaType(int MediaTypeInt, bool IsVideo)
        {
            switch ((MediaType)MediaTypeInt)
            {
                case MediaType.AudioAndVideo:
                case MediaType.Audio:
                    if (currPod.DeviceInfo.IsSupportMusic)
                        return true;
                    else
                        return false;
           
                case MediaType.Video:
                    if (currPod.DeviceInfo.IsSupportMovie)
                        return true;
                    else
                        return false;
            
                case MediaType.Podcast:
                    if (currPod.DeviceInfo.IsSupportiPodcast)
                        return true;
                    else
                        return false;
                case MediaType.VideoPodcast:
                    if (currPod.DeviceInfo.IsSupportiPodcast && currPod.DeviceInfo.IsSupportVideo)
                        return true;
                    else
                        return false;
                    
                case MediaType.Audiobook://有声读物
                    if (currPod.DeviceInfo.IsSupportAudioBook)
                        return true;
                    else
                        return false;
           

                case MediaType.MusicVideo://音乐视频
                    if (currPod.DeviceInfo.IsSupportMV)
                        return true;
                    else
                        return false;
                case MediaType.TVShow:
                case MediaType.TVAndMusic:
                    if (currPod.DeviceInfo.IsSupportTVShow)
                        return true;
                    else
                        return false;
              
                case MediaType.Ringtone:
                    if (currPod.DeviceInfo.IsSupportRingtone)
                        return true;
                    else
                        return false;
                    
                case MediaType.iTunesU:
                case MediaType.iTunesUVideo:
                case MediaType.iTunesUGroup:
                    if (IsVideo)
                    {
                        if (currPod.DeviceInfo.IsSupportiTunesU)//视频的iTunesU
                            return true;
                        else
                            return false;
                    }
                    else
                    {
                        if (currPod.DeviceInfo.IsSupportiTunesU)//音频的iTunesU
                            return true;
                        else
                            return false;
                    }
                case MediaType.Books:
                case MediaType.PDFBooks:
                    if (currPod.DeviceInfo.IsSupportIBook)
                        return true;
                    else
                        return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returning false makes startProgress log the failure and call EndSync instead of
        /// StartTransfer.
        /// </summary>
        public abstract bool PrepareData();

        /// <summary>
        /// Reached from cancellation, completion, failed preparation, exceptions and Dispose, so
        /// one job can call it more than once; the base version always returns true.
        /// </summary>
        public virtual bool EndSync()
        {
            if (CalculateTimer != null)
                CalculateTimer.Stop();

            if (currPod != null)
                currPod.EndSync();

            return true;
        }

        public abstract void StartTransfer();

        /// <summary>
        /// Closes the device sync before EndSync ends it, and returns EndSync's result.
        /// </summary>
        public virtual bool SyncCancel()
        {
            threadBreak = true;

            if (currPod != null)
                currPod.CloseSync();

            return EndSync();
        }

        /// <summary>
        /// Only raises the flag; unlike SyncCancel it leaves the device sync open and the timer
        /// running.
        /// </summary>
        public void CancelTransfer()
        {
            threadBreak = true;
        }

        /// <summary>
        /// Tries Path.GetFileName, then FileInfo.Name, then title, and finally the literal "Unkown
        /// Name". Example: a null LocalPath makes Path.GetFileName return null and the FileInfo
        /// constructor throw, so an empty title gives "Unkown Name".
        /// </summary>
        public string GetFileName(string LocalPath, string title)
        {
            string fileName = "";
            #region 获取文件明

            try
            {
                fileName = Path.GetFileName(LocalPath);
            }
            catch
            {
                fileName = "";
            }

            if (string.IsNullOrEmpty(fileName))
            {
                try
                {
                    FileInfo fi = new FileInfo(LocalPath);
                    fileName = fi.Name;
                }
                catch
                {
                    fileName = "";
                }
            }

            if (string.IsNullOrEmpty(fileName) && string.IsNullOrEmpty(title))
                fileName = "Unkown Name";
            else if (string.IsNullOrEmpty(fileName))
                fileName = title;
            #endregion

            return fileName;
        }

        /// <summary>
        /// Records which media categories an import touches. Ringtone and VoiceMemo are stored
        /// under their own names, PDFBooks and Books both under "Books", and null or any
        /// unrecognized string such as "MP3" under "Audio".
        /// </summary>
        public void CheckImportFileType(string mediaType)
        {
            if (mediaType != null)
            {
                switch (mediaType)
                {
                    case "Ringtone":
                    case "VoiceMemo":
                        if (!OperateTypeDict.ContainsKey(mediaType))
                        {
                            if (mediaType == "Ringtone")
                                OperateTypeDict.Add(mediaType, MediaType.Ringtone);
                            else 
                                OperateTypeDict.Add(mediaType, MediaType.VoiceMemo);
                        }
                        break;

                    case "PDFBooks":
                    case "Books":
                        if (!OperateTypeDict.ContainsKey(MediaType.Books.ToString()))
                        {
                            OperateTypeDict.Add(MediaType.Books.ToString(), MediaType.Books);
                        }
                        break;

                    case "Photo":
                        if (!OperateTypeDict.ContainsKey(MediaType.Photo.ToString()))
                        {
                            OperateTypeDict.Add(MediaType.Photo.ToString(), MediaType.Photo);
                        }
                        break;

                    case "PhotoVideo":
                        if (!OperateTypeDict.ContainsKey(MediaType.PhotoVideo.ToString()))
                        {
                            OperateTypeDict.Add(MediaType.PhotoVideo.ToString(), MediaType.PhotoVideo);
                        }
                        break;

                    case "App":
                        if (!OperateTypeDict.ContainsKey(MediaType.App.ToString()))
                        {
                            OperateTypeDict.Add(MediaType.App.ToString(), MediaType.App);
                        }
                        break;
                    default:
                        if (!OperateTypeDict.ContainsKey(MediaType.Audio.ToString()))
                        {
                            OperateTypeDict.Add(MediaType.Audio.ToString(), MediaType.Audio);
                        }
                        break;
                }
            }
            else
            {
                if (!OperateTypeDict.ContainsKey(MediaType.Audio.ToString()))
                {
                    OperateTypeDict.Add(MediaType.Audio.ToString(), MediaType.Audio);
                }
            }
        }

        /// <summary>
        /// Each On* raiser checks for a subscriber first, so with no handlers attached the raise
        /// does nothing.
        /// </summary>
        protected virtual void OnTransferFileCountEvent(double transCount)
        {
            if (TransferFileCountEvent != null)
                TransferFileCountEvent(transCount);
        }
        protected virtual void OnCurrentTransferTypeEvent(string typeName)
        {
            if (CurrentTransferTypeEvent != null)
                CurrentTransferTypeEvent(typeName);
        }
        protected virtual void OnStartProgressEvent()
        {
            if (StartProgressEvent != null)
                StartProgressEvent();
        }

        protected virtual void OnProgressValueEvent(long transVal)
        {
            if (ProgressValueEvent != null)
                ProgressValueEvent(transVal);
        }

        protected virtual void OnFileErrorMessageEvent(string messID, params object[] parms)
        {
            if (FileErrorMessageEvent != null)
                FileErrorMessageEvent(messID, parms);
        }

        protected virtual void OnSyncCigErrorMsgEvent(int errorCode)
        {
            if (SyncCigErrorMsgEvent != null)
                SyncCigErrorMsgEvent(errorCode);
        }

        protected virtual void OnInputPassCodeMessageEvent(ZenteVan zentevan)
        {
            if (InputPassCodeMessageEvent != null)
                InputPassCodeMessageEvent(zentevan);
        }

        protected virtual void OnProgressFileNameEvent(string fileName)
        {
            if (ProgressFileNameEvent != null)
                ProgressFileNameEvent(fileName);
        }

        protected virtual void OnFileProgressMessageEvent(string messID, params object[] parms)
        {
            if (FileProgressMessageEvent != null)
                FileProgressMessageEvent(messID, parms);
        }

        protected virtual void OnFileTotalProgressMessageEvent(string messID, params object[] parms)
        {
            if (FileTotalProgressMessageEvent != null)
                FileTotalProgressMessageEvent(messID, parms);
        }

        /// <summary>
        /// EndSync and GC.Collect run only when a handler is attached; with no subscriber this call
        /// does nothing at all.
        /// </summary>
        public virtual void OnFileProgressCompleteEvent(string messID, bool closeflag, params object[] parms)
        {
            if (FileProgressCompleteEvent != null)
            {
                FileProgressCompleteEvent(messID, new object[] { closeflag, parms });
                EndSync();
                GC.Collect();
            }
        }

        /// <summary>
        /// Has the EventHandler signature, so it can be attached to a cancel event. The flag is set
        /// before CancelSyncEvent is raised, so handlers already see ThreadBreak as true.
        /// </summary>
        protected virtual void OnSyncCancelled(object sender, EventArgs e)
        {
            threadBreak = true;
            if (CancelSyncEvent != null)
                CancelSyncEvent();
        }

        /// <summary>
        /// Updates the per-file sizes, adds byteCopy to CopidByte and re-estimates TotalTime as
        /// floor(transTotalSize / TransferRate). Example: 10,000,000 total bytes at a rate of
        /// 2,000,000 give 5; while the rate is still 0 the estimate is 0.
        /// </summary>
        protected virtual void OnFileCopyProgress(long totalsize, long copiedsize, int byteCopy)
        {
            currentFileSize = totalsize;
            currentFileCopidSize = copiedsize;

            double progressPercent;

            if (totalsize > 0)
                progressPercent = Convert.ToDouble(((double)copiedsize / totalsize) * 100);

            CopidByte += byteCopy;

            if (TransferRate > 0)
            {
                TotalTime = long.Parse(Math.Floor((transTotalSize) / TransferRate).ToString());
            }
            else
            {
                TotalTime = 0;
            }
        }

        protected virtual void OnTrackCreateCompletedEvent(object completedObject)
        {
            if (TrackCreateCompletedEvent != null)
                TrackCreateCompletedEvent(completedObject);
        }

        protected virtual void OnTrackFileIsExistEvent(bool IsExist, int TrackId)
        {
            if (TrackFileIsExistEvent != null)
                TrackFileIsExistEvent(IsExist, TrackId);
        }

        /// <summary>
        /// Delegates to the virtual OnDispose so subclasses can add their own cleanup.
        /// </summary>
        public void Dispose()
        {
            OnDispose();
        }

        /// <summary>
        /// EndSync runs first, while currPod and CalculateTimer are still set; CleanTransferData
        /// then nulls them.
        /// </summary>
        protected virtual void OnDispose()
        {
            EndSync();
            CleanTransferData();
        }

        private void CleanTransferData()
        {
            CtrType = SyncCtrType.None;
            currPod = null;
            SourceIdentify = null;
            DesIdentify = null;
            OperateTypeDict.Clear();
            if (CalculateTimer != null)
            {
                CalculateTimer.Dispose();
                CalculateTimer = null;
            }
            GC.Collect();
        }


        /// <summary>
        /// Returns true only when PrepareData returns true and StartTransfer finishes without
        /// throwing. The library exception is caught before the general one so it is logged with
        /// its own prefix, and every failure path calls EndSync.
        /// </summary>
        public virtual bool startProgress()
        {
            bool result = false;
            threadHandle = Thread.CurrentThread;

            try
            {
                // The capacity refresh happens only when CtrType is None, and always before
                // PrepareData runs.
                if (CtrType == SyncCtrType.None)
                {
                    RefreshDeviceCapacity();
                }

                if (this.PrepareData())
                {
                    this.StartTransfer();
                    result = true;
                }
                else
                {
                    result = false;
                    EndSync();
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Prepare Data is Error. StackTrace: AbstractProgress.");
                }
            }
            catch (GarviVo.Exceptions.BaseSymeVexLibException BITex)
            {
                result = false;
                ToolsHelper.SysLog.LogMessager.WriteInfo(
                    string.Format("BaseSymeVexLibException StackTrace:{0} \r\n Message:{1}",
                        BITex.StackTrace, BITex.Message));
                EndSync();
            }
            catch (Exception ex)
            {
                result = false;
                ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Exception StackTrace:{0} \r\n Message:{1}",
                    ex.StackTrace, ex.Message));
                EndSync();
            }
            return result;
        }


    }
}
