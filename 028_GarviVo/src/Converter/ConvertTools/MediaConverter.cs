/*
 * Queues media files, decides whether each one needs converting for the loaded device, and drives
 * an asynchronous FFmpeg-based encoder through the queue one file at a time. Callers get the
 * single shared instance from getInstence, call LoadDeviceSupportEntity so device limits are
 * known, call ReInit, enqueue files with CreateConvertInfo and then start the run with
 * ConvertMedia. ConvertMedia encodes only the first file; each encoder finish callback records the
 * result, dequeues the next file and starts it, so the run advances through events rather than a
 * loop. Success, failure and cancel counters are shared state that ReInit resets and
 * AllEncodeFinishedEvent reports once the queue is drained or the run is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Diagnostics;
using GarviVo.CommonEnum;
using GarviVo.Converter.MediaEntity;
using GarviVo.Converter.MediaInfo;
using GarviVo.Converter.DeviceConfig;
using GarviVo.Converter.FFMPEGEncoderAsync;
using ToolsHelper.Tool;
using ToolsHelper.SysLog;
using ToolsHelper.ResultData;

namespace GarviVo.Converter.ConvertTools
{
    /// <summary>
    /// Media converter manager object, used to manage the media files encode processing convert.
    /// </summary>
    public class MediaConverter
    {
        /// <summary>
        /// The one shared instance, created lazily by getInstence, so the queue, counters and
        /// events are common to every caller.
        /// </summary>
        private static MediaConverter _instence=null;
        /// <summary>
        /// Converting Files Queue
        /// </summary>
        
        public Queue<MediaFile> ConvertDescrQueue = new Queue<MediaFile>();

        /// <summary>
        /// The path of the converted file used to temporarily store
        /// </summary>
        public string ConvertTempPath;

        /// <summary>
        /// Device Media
        /// </summary>
        private ZenteVan zentevan;

        /// <summary>
        /// Media support description of the device
        /// </summary>
        private DeviceEntity DeviceMediaDisc;

        /// <summary>
        /// FFMPEG Decoding Interface
        /// </summary>
        private ConvertEncoder ConvEnc;

        /// <summary>
        /// Device's config
        /// </summary>
        private ConfigPlist config;

        /// <summary>
        /// Ringtone config
        /// </summary>
        private RingtoneConfigPlist ringtoneConfig;

        /// <summary>
        /// Number of files in the current run, counting the first file that ConvertMedia dequeues;
        /// CancelCount is derived from it at the end.
        /// </summary>
        private int TotalItemCount;

        /// <summary>
        /// Counts files started by ConverterSingleMedia and is incremented before each encode
        /// begins.
        /// </summary>
        private int CurrentItemCount;

        /// <summary>
        /// Sum of whole-second durations (or ringtone clip lengths) of the files still queued when
        /// ConvertMedia starts; divisor of the progress percentage.
        /// </summary>
        private Int64 TotalDatetime;

        /// <summary>
        /// Running sum of durations of files started so far; it is added when a file starts, so it
        /// includes the file being encoded.
        /// </summary>
        private Int64 CurrCompleteDatetime;


        /// <summary>
        /// Incremented in the finish handler when the encoded output file exists on disk.
        /// </summary>
        private int SuccessCount;

        /// <summary>
        /// Incremented in the finish handler when no encoded output file is found.
        /// </summary>
        private int FaildCount;

        /// <summary>
        /// Set only at the end of a run as the files neither succeeded nor failed.
        /// </summary>
        private int CancelCount;

        public object[] completeParms;

        public bool? IsChangeCachePath;

        /// <summary>
        /// Set by ConverterCancel and cleared by ReInit; checked before each file starts and before
        /// the finish handler continues the chain.
        /// </summary>
        private bool ConvertCancel;



        /// <summary>
        /// The event handler to pass encode Progress, EncodeMediaName, progressValue
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="SingleProgressValue"></param>
        public delegate void EncodeProgressHandler(string FileName, double SingleProgressValue);

        /// <summary>
        /// The event catcher for encoding progress
        /// </summary>
        public event EncodeProgressHandler EncodeProgressEvent;

        /// <summary>
        /// The event handler to pass encode finished Information, EncodedMediaPath, ThumbnailPath
        /// </summary>
        public delegate void EncodeFinishedHandler(bool Success, string EncodedMediaPath, string ThumbnailPath, string EncodingLog, MediaTypeEnum mediaType);

        /// <summary>
        /// The event catcher for encode finished
        /// </summary>
        public event EncodeFinishedHandler EncodeFinishedEvent;

        /// <summary>
        /// The event handler to pop up message,
        /// <para>passed: messID, errLevel, parms</para>
        /// </summary>
        public delegate void EncodePopupHandler(string messID, ErrorLevelEnum errLevel, params object[] parms);

        /// <summary>
        /// The event catcher for pop up message
        /// </summary>
        public event EncodePopupHandler EncodePopupEvent;

        /// <summary>
        /// The event handler to pass the total progress.
        /// <para>passed: currCount, totalCount</para>
        /// </summary>
        public delegate void EncodeTotalProgressHandler(int currCount,int totalCount);

        public event EncodeTotalProgressHandler EncodeTotalProgressEvent;

        /// <summary>
        /// The event handler to pass encode processing message.
        /// </summary>
        public delegate void AllEncodeFinishedHandler(string messID, params object[] parms);

        /// <summary>
        /// The event catcher for AllEncodeFinished
        /// </summary>
        public event AllEncodeFinishedHandler AllEncodeFinishedEvent;


        /// <summary>
        /// For when encoding next file process change filename
        /// </summary>
        /// <param name="fileName"></param>
        public delegate void EncodeProgressMessageHandler(string fileName);

        /// <summary>
        /// Raised by ConverterSingleMedia as each file starts, with the name from
        /// Tools.TryGetFolderName.
        /// </summary>
        public event EncodeProgressMessageHandler EncodeProgressMessageEvent;

        /// <summary>
        /// 同步信号状态
        /// </summary>
        public AutoResetEvent _EventSemaphore = new AutoResetEvent(false);
        /// <summary>
        /// Only influences the output extension: under Category_iTunesU, AAC audio is given ".mp3"
        /// instead of ".m4a".
        /// </summary>
        public CommonEnum.Nodes _nodes = CommonEnum.Nodes.Category_AllMedia;

        /// <summary>
        /// Maps each encoded file path to its thumbnail path; WriteArtworkToFile fills it,
        /// replacing an earlier entry for the same path, and ReInit does not clear it.
        /// </summary>
        public Dictionary<string,string> ConvertArtwork = new Dictionary<string, string>();

        /// <summary>
        /// if the media is ringtone. this value is true.
        /// </summary>
        public bool IsRingtone = false;

        /// <summary>
        /// Private so that instances come only from getInstence; device data, encoder and counters
        /// stay unset until LoadDeviceSupportEntity and ReInit run.
        /// </summary>
        private MediaConverter()
        {

        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static MediaConverter getInstence()
        {
            if (_instence == null)
            {
                _instence = new MediaConverter();
                return _instence;
            }
            else
                return _instence;
        }

        /// <summary>
        /// clean the data when convert next time
        /// </summary>
        public void ReInit()
        {
            // Leftover entries from an earlier run are handed to InitQueue; an already empty queue
            // is left alone.
            if (ConvertDescrQueue.Length > 0)
            {
                ConvertDescrQueue.InitQueue();
            }
            // The encoder is created once and reused across runs; ConvertMedia and
            // ConverterSingleMedia dereference it, so ReInit must run before the first
            // ConvertMedia.
            if (ConvEnc == null)
            {
                ConvEnc = new ConvertEncoder();
            }

            // Counters start from zero so the final CancelCount arithmetic and progress ratios
            // cover only the new run.
            TotalItemCount = 0;
            CurrentItemCount = 0;
            TotalDatetime = 0;
            CurrCompleteDatetime = 0;

            SuccessCount = 0;
            FaildCount = 0;
            CancelCount = 0;

            // Clearing ConvertCancel matters: if it stayed true after a cancelled run,
            // ConverterSingleMedia would return at once and the next run would never start
            // encoding.
            IsChangeCachePath = null;
            ConvertCancel = false;
            IsRingtone = false;
        }

        /// <summary>
        /// Deletes the "Thumbnail Folder" tree under the cache path; any failure, such as a file
        /// still in use, is only logged.
        /// </summary>
        public void CleanConvertThumbnail()
        {
            try
            {
                // Without a path, the cache folder is created first so the folder to delete is
                // looked up under the ConvertCache directory.
                if (string.IsNullOrEmpty(ConvertTempPath))
                    CreateConvertCacheFolder();
                string artworkTempPath = Path.Combine(ConvertTempPath, "Thumbnail Folder");
                if (Directory.Exists(artworkTempPath))
                    Directory.Delete(artworkTempPath,true);
            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Delete thumbnail folder exception:" + ex.Message);
            }
        }



        /// <summary>
        /// Encode the current media queue
        /// </summary>
        public void ConvertMedia()
        {
            // Starts a run by encoding only the first queued file; the remaining files are started
            // one by one from ConvEnc_OnEncodeFinished.
            LogMessager.WriteDebug("ConvertMedia method enter");
            // ConvertMedia subscribes these handlers on every call. Any earlier subscription is
            // removed first, so a run left unfinished does not leave a second subscription.
            ConvEnc.OnEncodeProgress -= ConvEnc_OnEncodeProgress;
            ConvEnc.OnEncodeFinished -= ConvEnc_OnEncodeFinished;
            ConvEnc.OnEncodeProgress += new EncodeProgressEventHandler(ConvEnc_OnEncodeProgress);
            ConvEnc.OnEncodeFinished += new EncodeFinishedEventHandler(ConvEnc_OnEncodeFinished);

            // With an empty queue nothing is started and no finish or all-finished events are
            // raised.
            MediaFile Media = null;
            if (ConvertDescrQueue.Length > 0)
            {
                Media = ConvertDescrQueue.DeQueue();
                // The first file's type decides the mode of the whole run: device config for
                // normal media, ringtone config for ringtones; later files reuse the config field
                // set here.
                if (Media.MediaType == MediaTypeEnum.Ringtone)
                {
                    IsRingtone = true;
                }
                else
                {
                    IsRingtone = false;
                }
                if (!IsRingtone)
                {
                    // Built from the device object stored by LoadDeviceSupportEntity, so that call
                    // must come first.
                    config = new ConfigPlist(this.zentevan);
                    // The first file has already been dequeued, so its duration is not part of
                    // TotalDatetime, while TotalItemCount below does count it.
                    TotalDatetime = GetTotalDateTime();
                    // Count taken after the first file was dequeued, so that file is added back.
                    TotalItemCount = ConvertDescrQueue.Length + 1;
                    // CurrCompleteDatetime is still zero at this point, so the floored percentage
                    // is 0; with a zero TotalDatetime the double division yields NaN rather than
                    // throwing.
                    double totalSize = Math.Floor((double)CurrCompleteDatetime / (double)TotalDatetime * 100);
                    if (EncodeProgressEvent != null)
                    {
                        // Announces the first file at 0 percent, using its file name with
                        // extension.
                        EncodeProgressEvent.Invoke(Path.GetFileName(Media.Path), 0);
                    }

                    ConverterSingleMedia(Media, config);
                }
                else
                {
                    // Must be created before GetRingtoneTotalDateTime, which reads its ConvertSize
                    // and StartSecond.
                    ringtoneConfig = new RingtoneConfigPlist();
                    
                    TotalItemCount = ConvertDescrQueue.Length + 1;
                    // Besides summing lengths, this writes ConvertStart and ConvertLength onto
                    // every file still queued; the already dequeued first ringtone keeps the
                    // values it had.
                    TotalDatetime = GetRingtoneTotalDateTime();
                    double totalSize = Math.Floor((double)CurrCompleteDatetime / (double)TotalDatetime * 100);
                    if (EncodeProgressEvent != null)
                    {
                        // Ringtones are announced with Tools.TryGetFolderName of the path rather
                        // than the plain file name.
                        string FileName = Tools.TryGetFolderName(Media.Path);
                        EncodeProgressEvent.Invoke(FileName, 0);
                    }

                    // A null config is passed because the ringtone branch of ConverterSingleMedia
                    // never reads it.
                    ConverterSingleMedia(Media, null);
                }
            }
            LogMessager.WriteDebug("ConvertMedia method out");
        }

        /// <summary>
        /// The DeviceEntity built from the device family supplies the size, codec and bitrate
        /// limits used by CheckDeviceConvert, CreateConvertParms and CalculateMediaSize.
        /// </summary>
        public void LoadDeviceSupportEntity(ZenteVan pod)
        {
            zentevan = pod;
            DeviceMediaDisc = new DeviceEntity(zentevan.DeviceInfo.Family);
        }



        /// <summary>
        /// Check device convert status
        /// </summary>
        /// <returns></returns>
        public int CheckDeviceConvert(ZenteVan pod, string mediapath, bool ConvertVideo, bool ConvertAudio, bool SupportVideo, bool SupportAudio)
        {
            // Returns 0 when the file needs converting, -1 when it can be used as is, and -2 when
            // no device limits are loaded or the file cannot be analysed.
            int result = 0;
            bool IsConvert = false;
            if (DeviceMediaDisc != null)
            {
                MediaFile media = null;

                try
                {
                    // Analysis exceptions are logged and treated like unreadable media, giving -2.
                    media = GetMediaInfo(mediapath);
                }
                catch (Exception ex)
                {
                    media = null;
                    LogMessager.WriteInfo(string.Format("GetMediaInfo exception is {0}", ex.Message));
                }

                if (media != null)
                {
                    // H264 and MPEG4 video must be supported by the device, have a known nonzero
                    // bitrate, fit the maximum width and height, and stay under that codec's
                    // maximum bitrate.
                    if (media.MediaType == MediaTypeEnum.Video)
                    {
                        if (media.VideoFormat == MediaFormatEnum.H264)
                        {
                            // A zero bitrate forces conversion. For example, with an H264 maximum
                            // of 1500000 and a file at 2000000 that fits the size limits, the
                            // bitrate check sets IsConvert.
                            if (!DeviceMediaDisc.IsSupportH264 || media.VideoBitRate == 0)
                            {
                                IsConvert = true;
                            }
                            else
                            {
                                // Exceeding either dimension alone is enough, for example a width
                                // within range but a height above VideoMaxHeight.
                                if (DeviceMediaDisc.VideoMaxWidth < media.Width || DeviceMediaDisc.VideoMaxHeight < media.Height)
                                {
                                    IsConvert = true;
                                }
                                else if (DeviceMediaDisc.H264VideoMaxBitrate < media.VideoBitRate)
                                {
                                    IsConvert = true;
                                }
                            }
                        }
                        else if (media.VideoFormat == MediaFormatEnum.MPEG4)
                        {
                            if (!DeviceMediaDisc.IsSupportMPEG4 || media.VideoBitRate == 0)
                            {
                                IsConvert = true;
                            }
                            else
                            {
                                if (DeviceMediaDisc.VideoMaxWidth < media.Width || DeviceMediaDisc.VideoMaxHeight < media.Height)
                                {
                                    IsConvert = true;
                                }
                                else if (DeviceMediaDisc.MPEG4VideoMaxBitrate < media.VideoBitRate)
                                {
                                    IsConvert = true;
                                }
                            }
                        }
                        else
                        {
                            // Other video formats are not checked for codec support or bitrate
                            // limit, only for a zero bitrate and the size limits.
                            if (media.VideoBitRate == 0)
                            {
                                IsConvert = true;
                            }
                            else
                            {
                                if (DeviceMediaDisc.VideoMaxWidth < media.Width || DeviceMediaDisc.VideoMaxHeight < media.Height)
                                {
                                    IsConvert = true;
                                }
                                else
                                {
                                    IsConvert = false;
                                }
                            }
                        }
                    }
                    else if (media.MediaType == MediaTypeEnum.Audio)
                    {
                        // MP and AAC audio converts when the device lacks the codec or the file's
                        // bitrate exceeds AudioMaxBitrate; any other audio format yields -1.
                        if (media.AudioFormat == MediaFormatEnum.MP)
                        {
                            if (!DeviceMediaDisc.IsSupportMP3)
                            {
                                IsConvert = true;
                            }
                            else
                            {
                                if (DeviceMediaDisc.AudioMaxBitrate < media.AudioBitRate)
                                {
                                    IsConvert = true;
                                }
                            }
                        }
                        else if (media.AudioFormat == MediaFormatEnum.AAC)
                        {
                            if (!DeviceMediaDisc.IsSupportAAC)
                            {
                                IsConvert = true;
                            }
                            else
                            {
                                if (DeviceMediaDisc.AudioMaxBitrate < media.AudioBitRate)
                                {
                                    IsConvert = true;
                                }
                            }
                        }
                        else
                        {
                            IsConvert = false;
                        }
                    }
                    else
                    {
                        // Media that is neither Video nor Audio is reported as not needing
                        // conversion.
                        IsConvert = false;
                    }

                    if (IsConvert)
                        result = 0;
                    else
                        result = -1;
                }
                else
                {
                    result = -2;
                }
            }
            else
            {
                result = -2;
            }
            return result;
        }

        /// <summary>
        /// Create convert infomation
        /// </summary>
        /// <returns></returns>

        public bool CreateConvertInfo(string mediapath, bool ConvertVideo, bool ConvertAudio, bool SupportVideo, bool SupportAudio, bool isRingTone = false)
        {
            // Enqueues the analysed file when both the convert flag and the support flag for its
            // category are true and returns true; otherwise records a failure by file name in
            // ResultDataManager and returns false.
            bool result = false;
            ResultDataManager itr = ResultDataManager.getInstence();
            string medianame = Path.GetFileName(mediapath);
            if (System.IO.File.Exists(mediapath))
            {
                bool IsCondition = false;
                MediaFile mediaFile = GetMediaInfo(mediapath);
                // A ringtone request overrides the detected type, so the file goes through the
                // audio gate controlled by ConvertAudio and SupportAudio.
                if (isRingTone)
                {
                    mediaFile.MediaType = MediaTypeEnum.Ringtone;
                }
                if (mediaFile != null && mediaFile.MediaType == MediaTypeEnum.Video)
                {
                        // The net effect is IsCondition = ConvertVideo && SupportVideo.
                        IsCondition = ConvertVideo;
                        if (SupportVideo && IsCondition)
                        {
                            IsCondition = true;
                        }
                        else
                        {
                            IsCondition = false;
                        }
                }
                else if (mediaFile != null && mediaFile.MediaType == MediaTypeEnum.Audio || mediaFile.MediaType == MediaTypeEnum.Ringtone)
                {
                        // Audio and ringtones are gated the same way: IsCondition = ConvertAudio
                        // && SupportAudio.
                        IsCondition = ConvertAudio;
                        if (SupportAudio && IsCondition)
                        {
                            IsCondition = true;
                        }
                        else
                        {
                            IsCondition = false;
                        }
                }

                // Types other than Video, Audio and Ringtone leave IsCondition false and are
                // recorded as not supported for conversion.
                if (IsCondition)
                {
                    ConvertDescrQueue.EnQueue(mediaFile);
                    result = true;
                }
                else
                {
                      itr.AddFailedToCollection(medianame, "Ex_Op_NotSupportConvert_File");
                    LogMessager.WriteInfo("Cannot convert file, Path:"+mediapath);
                }

                // Logs every analysed field, whether or not the file was enqueued.
                LogMessager.WriteDebug(string.Format("mediaFile info: AudioBitRate is {0}, AudioFormat is {1}, BitRate is {2}, ConvertLength is {3}, DAR is {4}, Duration is {5}, FrameRate is {6}, MediaType is {7}, Path is {8}, RawAudioFormat is {9}, RawVideoFormat is {10}, SamplingRate is {11}, SAR is {12}, TotalFrames is {13}, VideoBitRate is {14}, VideoFormat is {15}, Width is {16}, Height is {17}, ConvertStart is {18}",
                    mediaFile.AudioBitRate, mediaFile.AudioFormat.ToString(), mediaFile.BitRate,
                                    mediaFile.ConvertLength, mediaFile.DAR, mediaFile.Duration,
                                    mediaFile.FrameRate, mediaFile.MediaType.ToString(), mediaFile.Path,
                                    mediaFile.RawAudioFormat, mediaFile.RawVideoFormat, mediaFile.SamplingRate,
                                    mediaFile.SAR, mediaFile.TotalFrames, mediaFile.VideoBitRate,
                                    mediaFile.VideoFormat, mediaFile.Width, mediaFile.Height, mediaFile.ConvertStart));
            }
            else
            {
                // A missing file is recorded with the not-existed message key and nothing is
                // enqueued.
                itr.AddFailedToCollection(medianame, "MSG_TranResult_Failed_Not_Existed");
            }

            return result;
        }

        /// <summary>
        /// End the converting process
        /// </summary>
        public void ConverterCancel()
        {
            // The flag is set before the encoder is told to cancel, so any finish callback that
            // follows stops the chain and moves the remaining queued files to the skip list.
            ConvertCancel = true;
            if (ConvEnc != null)
            {
                ConvEnc.CancelConvertProcess();
            }
        }

        /// <summary>
        /// Create the convert cache folder under the temp path
        /// </summary>
        private void CreateConvertCacheFolder()
        {
            // Defaults to the application temp path and appends "ConvertCache" unless the path
            // already ends with it, compared case-insensitively, so repeated calls do not nest the
            // folder again.
            if (string.IsNullOrEmpty(ConvertTempPath))
            {
                ConvertTempPath = CommonTools.GetAppDataTempPath();
            }
            if (!ConvertTempPath.ToLower().EndsWith("convertcache"))
            {
                ConvertTempPath = Path.Combine(ConvertTempPath, "ConvertCache");
            }
            if (!Directory.Exists(ConvertTempPath))
            {
                Directory.CreateDirectory(ConvertTempPath);
            }
        }

        /// <summary>
        /// Starts one asynchronous encode and returns before it completes; the result arrives in
        /// ConvEnc_OnEncodeFinished, which then starts the next file.
        /// </summary>
        private void ConverterSingleMedia(MediaFile mediaFile, ConfigPlist config)
        {
            // A cancel requested before this file starts skips it without touching counters or the
            // encoder.
            if (this.ConvertCancel)
                return;
            LogMessager.WriteDebug("ConverterSingleMedia method enter");
            string name = Tools.TryGetFolderName(mediaFile.Path);
            string ConvertExt = "";
            string ConvertCachePath = "";
            string ConvertParms = "";
            string thumbnailSize = "";

            CurrentItemCount++;

            // Called for every file because ConvertTempPath is public and may have been changed or
            // its folder removed since the last file.
            CreateConvertCacheFolder();



            if (EncodeProgressMessageEvent != null)
                EncodeProgressMessageEvent.Invoke(name);

            if (mediaFile != null)
            {
                // Convert.ToInt64 rounds to the nearest whole second with ties to even, so 12.5 s
                // adds 12 and 13.5 s adds 14.
                CurrCompleteDatetime += Convert.ToInt64(mediaFile.Duration.TotalSeconds);
            }

            ConvEnc.FFmpegPath = "ffmpeg.static.exe";

            // The output is named after the source file without its extension, placed directly in
            // the cache folder with the extension chosen below.
            name = Tools.TryGetFileNameWithoutExtension(mediaFile.Path);

            if (mediaFile.MediaType == MediaTypeEnum.Ringtone)
            {
                ConvertExt = ".m4a";
                // Ringtones are always encoded as low-quality AAC into ".m4a", using the
                // ConvertStart and ConvertLength set earlier; the file becomes ".m4r" in the
                // finish handler.
                ConvertParms = CreateConvertParms(MediaFormatEnum.AAC, true, MediaFormatEnum.AAC, QualityTypeEnum.LowQuality, mediaFile, out thumbnailSize,true);
            }
            else
            {
                ConvertExt = GetConvertMediaExt(mediaFile, config);
                // Normal media takes format, auto-size and quality from the device config;
                // GetConvertMediaExt picks the matching extension.
                ConvertParms = CreateConvertParms(config.MediaFormat, config.AutoSize, config.AudioFormat, config.Quality, mediaFile, out thumbnailSize);
            }
            ConvertCachePath = Path.Combine(ConvertTempPath, name + ConvertExt);
            ConvEnc.EncodeVideoAsync(mediaFile, ConvertParms, ConvertCachePath, 4, thumbnailSize);

            LogMessager.WriteDebug("ConverterSingleMedia method out");
        }

        /// <summary>
        /// Builds the encoder argument string through MediaEncoding.CreateParams; ThumbnailSize is
        /// filled only for video that has a computed frame size and stays empty otherwise.
        /// </summary>
        private string CreateConvertParms(MediaFormatEnum ConvertFormat, bool AutoSize, MediaFormatEnum AudioFormat, QualityTypeEnum Quality, MediaFile Media, out string ThumbnailSize,bool isRingTone=false)
        {
            string ConvertParms = "";
            string frameSize = "";
            ThumbnailSize = "";
            if (isRingTone)
            {
                // Ringtones pass no bitrate or frame size, only the clip start and length.
                ConvertParms = MediaEncoding.CreateParams(null, null, Media.ConvertStart, Media.ConvertLength, Quality, ConvertFormat, isRingTone);
            }
            else if (Media.MediaType == MediaTypeEnum.Video)
            {
                // With AutoSize the frame is always fitted to the screen; without it, scaling
                // happens only when the source exceeds the device maximum width or height,
                // otherwise the source size is kept.
                if (AutoSize)
                    frameSize = CalculateMediaSize(ref Media);
                else
                {
                    if (Media.Width > DeviceMediaDisc.VideoMaxWidth || Media.Height > DeviceMediaDisc.VideoMaxHeight)
                    {
                        frameSize = CalculateMediaSize(ref Media);
                    }
                    else
                    {
                        frameSize = string.Format("{0}x{1}", Media.Width, Media.Height);
                    }
                }
                // The device maximum bitrate is divided by 1000 and given a "k" suffix, so 1500000
                // becomes "1500k".
                if (ConvertFormat == MediaFormatEnum.H264)
                    ConvertParms = MediaEncoding.CreateParams(string.Format("{0}k",DeviceMediaDisc.H264VideoMaxBitrate/1000), frameSize, Media.ConvertStart, Media.ConvertLength, Quality, ConvertFormat);
                else if (ConvertFormat == MediaFormatEnum.MPEG4)
                    ConvertParms = MediaEncoding.CreateParams(string.Format("{0}k",DeviceMediaDisc.MPEG4VideoMaxBitrate/1000), frameSize, Media.ConvertStart, Media.ConvertLength, Quality, ConvertFormat);
                // A video target format other than H264 or MPEG4 leaves the argument string empty.
                if (frameSize != "")
                    ThumbnailSize = frameSize;
            }
            else
            {
                // For audio the audio format replaces the target format; MP and AAC build the same
                // call, and any other format returns an empty string.
                ConvertFormat = AudioFormat;
                if (ConvertFormat == MediaFormatEnum.MP)
                {
                    ConvertParms = MediaEncoding.CreateParams(null, null, Media.ConvertStart, Media.ConvertLength, Quality, ConvertFormat);
                }
                else if (ConvertFormat == MediaFormatEnum.AAC)
                {
                    ConvertParms = MediaEncoding.CreateParams(null, null, Media.ConvertStart, Media.ConvertLength, Quality, ConvertFormat);
                }
            }

            return ConvertParms;
        }

        /// <summary>
        /// Video always gets ".mp4" whatever its format; audio gets ".mp3" for MP, ".m4a" for AAC
        /// except under Category_iTunesU where it is ".mp3"; every other case gets ".m4a".
        /// </summary>
        private string GetConvertMediaExt(MediaFile mediaFile, ConfigPlist config)
        {
            string result = "";
            if (mediaFile.MediaType == MediaTypeEnum.Video)
            {
                //video 为mp4格式
                if (config.MediaFormat == MediaFormatEnum.H264)
                {
                    result = ".mp4";
                }
                else if (config.MediaFormat == MediaFormatEnum.MPEG4)
                {
                    result = ".mp4";
                }
                else
                    result = ".mp4";
            }
            else if (mediaFile.MediaType == MediaTypeEnum.Audio)
            {
                if (config != null)
                {
                    if (config.AudioFormat == MediaFormatEnum.MP)
                    {
                        result = ".mp3";
                    }
                    else if (config.AudioFormat == MediaFormatEnum.AAC)
                    {
                        if (_nodes == CommonEnum.Nodes.Category_iTunesU)
                        {
                            result = ".mp3";
                        }
                        else
                        {
                            result = ".m4a";
                        }
                    }
                    else
                    {
                        result = ".m4a";
                    }
                }
                else
                {
                    result = ".m4a";
                }
            }
            else
            {
                result = ".m4a";
            }
            return result;
        }

        /// <summary>
        /// Probes the file with MediaInfoTool first; if that fails or looks incomplete, probes
        /// again through ConvertEncoder, keeps the first pass's DAR, SAR and type where known, and
        /// fills the remaining gaps.
        /// </summary>
        private MediaFile GetMediaInfo(string mediapath)
        {
            MediaInfoTool itool = MediaInfoTool.getInstence();
            MediaFile media = null;
            bool IsAnalyzed = true;
            string oriDAR = "";
            string oriSAR = "";
            MediaTypeEnum oriType = MediaTypeEnum.Unknown;
            // Exceptions are swallowed; the first-pass DAR, SAR and type captured here are
            // restored after the second probe.
            try
            {
                media = itool.GetMediaInfo(mediapath);
                oriDAR = media.DAR;
                oriSAR = media.SAR;
                oriType = media.MediaType;
            }
            catch
            {
                media = null;
            }

            if (media == null)
            {
                IsAnalyzed = false;
            }
            else if (media.MediaType == MediaTypeEnum.Unknown)
            {
                IsAnalyzed = false;
            }
            else
            {
                if (media.MediaType == MediaTypeEnum.Video)
                {
                    // Video counts as incomplete if width, height, bitrate or sampling rate is
                    // zero or DAR or SAR is empty; other types only when both bitrate and sampling
                    // rate are zero.
                    if (media.Width == 0 || media.Height == 0 || media.BitRate == 0 || media.SamplingRate == 0 || string.IsNullOrEmpty(oriDAR) || string.IsNullOrEmpty(oriSAR))
                        IsAnalyzed = false;
                }
                else
                {
                    if (media.BitRate == 0 && media.SamplingRate == 0)
                        IsAnalyzed = false;
                }
            }

            if (!IsAnalyzed)
            {
                try
                {
                    // A fresh MediaFile replaces the first result and encoder errors are ignored,
                    // so the fields below may be only partly filled.
                    ConvertEncoder conver = new ConvertEncoder();
                    conver.FFmpegPath = "ffmpeg.static.exe";
                    media = new MediaFile(mediapath);
                    conver.GetMediaInfo(media);
                }
                catch
                {
                }
                // Nonempty first-pass aspect ratios take precedence over the values read by the
                // encoder.
                if (!string.IsNullOrEmpty(oriDAR) && oriDAR != media.DAR)
                {
                    media.DAR = oriDAR;
                }
                if (!string.IsNullOrEmpty(oriSAR) && oriSAR != media.SAR)
                {
                    media.SAR = oriSAR;
                }
                if (string.IsNullOrEmpty(media.DAR))
                {
                    // Fallback ratio from pixel size rounded to two decimals: 1280x720 gives
                    // "1.78:1". A zero height makes the double division give infinity or NaN
                    // instead of throwing.
                    media.DAR = string.Format("{0}:{1}", Math.Round((double)media.Width / (double)media.Height, 2), "1");
                }
                if (string.IsNullOrEmpty(media.SAR))
                {
                    media.SAR = string.Format("{0}:{1}", Math.Round((double)media.Width / (double)media.Height, 2), "1");
                }
                // The first-pass type is restored when the encoder could not determine one.
                if (media.MediaType == MediaTypeEnum.Unknown && oriType != media.MediaType)
                {
                    media.MediaType = oriType;
                }
                // Last resort: a raw-info text search, where anything not mentioning video
                // defaults to Audio.
                if (media.MediaType == MediaTypeEnum.Unknown)
                {
                    if (media.RawInfo.ToLower().Contains("video"))
                        media.MediaType = MediaTypeEnum.Video;
                    else if (media.RawInfo.ToLower().Contains("audio"))
                        media.MediaType = MediaTypeEnum.Audio;
                    else
                        media.MediaType = MediaTypeEnum.Audio;
                }
            }
            return media;
        }

        /// <summary>
        /// Fits the frame to the device screen using the DAR, snapping the sides to multiples of 4;
        /// falls back to the source size when the DAR is missing or malformed or the source already
        /// fits the screen, and returns an empty string if either side ends up zero.
        /// </summary>
        private string CalculateMediaSize(ref MediaFile Media)
        {
            string frameSize = "";
            Double width = 0;
            Double height = 0;
            Double widthAR = 0;
            Double heightAR = 0;
            {
                bool flag = true;
                if (!string.IsNullOrEmpty(Media.DAR))
                {
                    string[] ar = Media.DAR.Trim().Split(':');
                    if (ar.Length == 2)
                    {
                        widthAR = string.IsNullOrEmpty(ar[0]) ? 0 : Convert.ToDouble(ar[0]);
                        heightAR = string.IsNullOrEmpty(ar[1]) ? 0 : Convert.ToDouble(ar[1]);
                        if (widthAR != 0 && heightAR != 0)
                        {
                            if (Media.Width > DeviceMediaDisc.ScreenWidth || Media.Height > DeviceMediaDisc.ScreenHeight)
                            {
                                // A portrait screen (width smaller than height) fixes the width to
                                // the screen and scales the height by the source's pixel ratio;
                                // otherwise the height is fixed and the width scaled.
                                if (DeviceMediaDisc.ScreenWidth < DeviceMediaDisc.ScreenHeight)
                                {
                                    width = DeviceMediaDisc.ScreenWidth;
                                    height = Math.Floor(Media.Height * ((double)DeviceMediaDisc.ScreenWidth / (double)Media.Width));
                                }
                                else
                                {
                                    height = DeviceMediaDisc.ScreenHeight;
                                    width = Math.Floor(Media.Width * ((double)DeviceMediaDisc.ScreenHeight / (double)Media.Height));
                                }

                                // A side that reaches or overflows the screen is snapped down to a
                                // multiple of 4 and the other side is derived from the DAR, also
                                // rounded down to a multiple of 4.
                                if (width >= DeviceMediaDisc.ScreenWidth)
                                {
                                    // Example: screen 320x480, source 1280x720 and DAR "1.78:1".
                                    // Width is 320 and height floor(720*320/1280)=180; width
                                    // reaches the screen, so width stays 320 and height becomes
                                    // floor(320/1.78/4)*4=176, giving "320x176".
                                    width = Math.Floor(DeviceMediaDisc.ScreenWidth / 4.0) * 4;
                                    height = Math.Floor(width * (heightAR / widthAR) / 4.0) * 4;
                                }
                                if (height >= DeviceMediaDisc.ScreenHeight)
                                {
                                    height = Math.Floor(DeviceMediaDisc.ScreenHeight / 4.0) * 4;
                                    width = Math.Floor(height * (widthAR / heightAR) / 4.0) * 4;
                                }
                            }
                            else
                                flag = false;
                        }
                        else
                        {
                            flag = false;
                        }
                    }
                    else
                    {
                        flag = false;
                    }
                }
                else
                {
                    flag = false;
                }

                if (!flag)
                {
                    width = Media.Width;
                    height = Media.Height;
                }

                // An empty result makes CreateConvertParms pass an empty frame size and leave the
                // thumbnail size empty.
                if (width != 0 && height != 0)
                    frameSize = string.Format("{0}x{1}", width, height);

            }
            return frameSize;
        }

        /// <summary>
        /// Rotates the queue once, dequeuing and re-enqueuing each entry so the order is unchanged,
        /// and sums whole-second durations; null entries add nothing but are put back.
        /// </summary>
        private long GetTotalDateTime()
        {
            Int64 totalSeconds = 0;
            int arrayLen = ConvertDescrQueue.Length;
            MediaFile frontMedia = null;
            if (arrayLen > 0)
            {
                for (int i = 0; i < arrayLen; i++)
                {
                    frontMedia = ConvertDescrQueue.DeQueue();
                    if (frontMedia != null)
                    {
                        totalSeconds += Convert.ToInt64(frontMedia.Duration.TotalSeconds);
                    }
                    ConvertDescrQueue.EnQueue(frontMedia);
                }
            }
            return totalSeconds;
        }

        /// <summary>
        /// Same rotation as GetTotalDateTime, but it also writes each queued file's ConvertStart
        /// and ConvertLength from the ringtone config, so ringtoneConfig must be set first.
        /// </summary>
        private long GetRingtoneTotalDateTime()
        {
            Int64 totalSeconds = 0;
            int arrayLen = ConvertDescrQueue.Length;
            MediaFile frontMedia = null;
            if (arrayLen > 0)
            {
                for (int i = 0; i < arrayLen; i++)
                {
                    frontMedia = ConvertDescrQueue.DeQueue();
                    if (frontMedia != null)
                    {
                        double duration = frontMedia.Duration.TotalSeconds;
                        // In SecRest mode the clip starts at StartSecond, or at 0 when StartSecond
                        // lies at or past the end; ConvertLength is left as is and added to the
                        // total.
                        if (ringtoneConfig.ConvertSize == RingtoneSizeEnum.SecRest)
                        {
                            if (ringtoneConfig.StartSecond >= duration)
                            {
                                frontMedia.ConvertStart = 0;
                            }
                            else
                            {
                                frontMedia.ConvertStart = ringtoneConfig.StartSecond;
                            }
                            totalSeconds += Convert.ToInt64(frontMedia.ConvertLength);
                        }
                        else
                        {
                            // Fixed modes use the size's numeric value as seconds. If that value
                            // is 30, a 20 s file is taken whole from 0; a 40 s file with
                            // StartSecond 20 is shifted back to start at 9.99 with length 30.01; a
                            // 100 s file starts at 20 with length 30.01.
                            if (duration < (int)ringtoneConfig.ConvertSize + 0.01)
                            {
                                frontMedia.ConvertStart = 0;
                                totalSeconds += Convert.ToInt64(frontMedia.Duration.TotalSeconds);
                            }
                            else if (duration - ringtoneConfig.StartSecond < (int)ringtoneConfig.ConvertSize + 0.01)
                            {
                                frontMedia.ConvertStart = duration - ((int)ringtoneConfig.ConvertSize + 0.01);
                                frontMedia.ConvertLength = (int)ringtoneConfig.ConvertSize + 0.01;
                                totalSeconds += Convert.ToInt64(ringtoneConfig.ConvertSize);
                            }
                            else
                            {
                                frontMedia.ConvertStart = ringtoneConfig.StartSecond;
                                frontMedia.ConvertLength = (int)ringtoneConfig.ConvertSize + 0.01;
                                totalSeconds += Convert.ToInt64(ringtoneConfig.ConvertSize);
                            }
                        }
                    }
                    ConvertDescrQueue.EnQueue(frontMedia);
                }
            }
            return totalSeconds;
        }




        #region ConvEnc Event
        /// <summary>
        /// Record the thumbnail path of an encoded media
        /// </summary>
        /// <param name="media"></param>
        private bool WriteArtworkToFile(EncodedMedia media)
        {
            // The mapping is recorded only when the thumbnail path is set and both files exist; if
            // recording throws, the thumbnail file is deleted and false is returned.
            if (!string.IsNullOrEmpty(media.ThumbnailPath) && File.Exists(media.EncodedMediaPath) && File.Exists(media.ThumbnailPath))
            {
                try
                {
                    if (ConvertArtwork.ContainsKey(media.EncodedMediaPath))
                    {
                        ConvertArtwork[media.EncodedMediaPath] = media.ThumbnailPath;
                    }
                    else
                    {
                        ConvertArtwork.Add(media.EncodedMediaPath, media.ThumbnailPath);
                    }
                    return true;
                }
                catch
                {
                    try
                    {
                        File.Delete(media.ThumbnailPath);
                    }
                    catch
                    { }
                }
            }
            return false;
        }

        /// <summary>
        /// Event for each media encoding status.
        /// </summary>
        void ConvEnc_OnEncodeProgress(object sender, EncodeProgressEventArgs e)
        {
            // The encoder's per-file percentage is forwarded unchanged together with its media
            // name.
            if (EncodeProgressEvent != null)
            {
                EncodeProgressEvent.Invoke(e.MediaName, e.Percentage);
            }
        }

        /// <summary>
        /// Event for when each media is completed
        /// </summary>
        void ConvEnc_OnEncodeFinished(object sender, EncodeFinishedEventArgs e)
        {
            // Drives the run: records the outcome, raises the per-file event, then starts the next
            // queued file or ends the run.
            LogMessager.WriteInfo("Convert Media Result:" + e.EncodedMediaInfo.Success.ToString());

            ResultDataManager itr = ResultDataManager.getInstence();
            // Success is judged by the output file existing, not by the Success flag, though that
            // flag is still what subscribers receive.
            if (!string.IsNullOrEmpty(e.EncodedMediaInfo.EncodedMediaPath) && File.Exists(e.EncodedMediaInfo.EncodedMediaPath))
            {
                SuccessCount++;
                // Artwork is recorded before the ringtone rename below, so a ringtone's mapping is
                // keyed by its ".m4a" path.
                WriteArtworkToFile(e.EncodedMediaInfo);

                // Ringtones are renamed to ".m4r" in the same folder; an existing ".m4r" is
                // removed first and the move happens only if that removal reports success, after
                // which subscribers receive the new path.
                if (e.EncodedMediaInfo.MediaType == MediaTypeEnum.Ringtone)
                {
                    try
                    {
                        string encodedPath = e.EncodedMediaInfo.EncodedMediaPath;
                        if (System.IO.File.Exists(encodedPath))
                        {
                            string newName = System.IO.Path.GetDirectoryName(encodedPath);
                            newName = System.IO.Path.Combine(newName, Tools.TryGetFileNameWithoutExtension(encodedPath) + ".m4r");
                            if (Tools.TryDeleteFile(newName))
                            {
                                System.IO.FileInfo f = new FileInfo(encodedPath);
                                f.MoveTo(newName);
                                e.EncodedMediaInfo.EncodedMediaPath = newName;
                            }
                        }
                    }
                    catch (Exception sex)
                    {
                        LogMessager.WriteInfo("StackTrace:" + sex.StackTrace + "\n\r Message:" + sex.Message);
                    }

                }
            }
            else
            {
                // The failure is recorded under the output file's name, not the source file's
                // name.
                string medianame = Path.GetFileName(e.EncodedMediaInfo.EncodedMediaPath);
                itr.AddFailedToCollection(medianame, "Ex_Op_ConvertFail_File");
                FaildCount++;
            }
            if (EncodeFinishedEvent != null)
            {
                EncodeFinishedEvent.Invoke(e.EncodedMediaInfo.Success, e.EncodedMediaInfo.EncodedMediaPath, e.EncodedMediaInfo.ThumbnailPath, e.EncodedMediaInfo.EncodingLog, e.EncodedMediaInfo.MediaType);
                LogMessager.WriteDebug(string.Format("{0} convert finish", e.EncodedMediaInfo.EncodedMediaPath));
            }
            // With nothing left the handlers are detached; ConvertMedia attaches them again at the
            // start of the next run.
            if (ConvEnc != null && ConvertDescrQueue.Length == 0)
            {
                ConvEnc.OnEncodeProgress -= ConvEnc_OnEncodeProgress;
                ConvEnc.OnEncodeFinished -= ConvEnc_OnEncodeFinished;
            }

            MediaFile Media = null;
            // A null result here is handled by the branch below as the end of the run.
            Media = ConvertDescrQueue.DeQueue();
            LogMessager.WriteDebug(string.Format("{0} remaining unconverted file", ConvertDescrQueue.Length));
            if (Media != null && !this.ConvertCancel)
            {
                // Example: 120 seconds started out of a 600-second total gives 20.
                double totalSize = Math.Floor((double)CurrCompleteDatetime / (double)TotalDatetime * 100);
                if (EncodeProgressEvent != null)
                {
                    EncodeProgressEvent.Invoke(Path.GetFileName(Media.Path), 0);
                }
                // Reuses the config set by ConvertMedia; for ringtone runs it is not read.
                ConverterSingleMedia(Media, config);
            }
            else
            {
                // On cancel with files remaining, the one just dequeued and every file still
                // queued are moved to the skip list by base name, leaving the queue empty.
                if (Media != null)
                {
                    string skipMediaName = Tools.TryGetFileNameWithoutExtension(Media.Path);
                    itr.AddSkipToCollection(skipMediaName);
                    int skipcount = ConvertDescrQueue.Length;
                    for (int i = 0; i < skipcount; i++)
                    {
                       string skip= Tools.TryGetFileNameWithoutExtension((ConvertDescrQueue.DeQueue()).Path);
                       itr.AddSkipToCollection(skip);
                    }
                }
                // Files that were neither converted nor failed count as cancelled. TotalItemCount
                // includes the first file. For example, with 5 queued files, TotalItemCount is 5;
                // after 2 succeed and 1 fails, CancelCount is 5 - 2 - 1 = 2.
                CancelCount = TotalItemCount - SuccessCount - FaildCount;
                // Raised once per run from here, with the result message key followed by the
                // success, failure and cancel counts.
                if (AllEncodeFinishedEvent != null)
                    AllEncodeFinishedEvent.Invoke("MSG_COM_Convert_Result", SuccessCount, FaildCount, CancelCount);
            }
        }
        #endregion
    }
}
