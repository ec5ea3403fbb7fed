/*
 * Wraps a native media-probing library behind one shared instance and turns its per-stream text
 * fields into MediaFile objects. Callers get the instance from getInstence. GetMediaInfo or
 * GetDownLoadMediaInfo then opens the library on first use, opens the given path, and reads
 * General, Video, Audio and Image values by key, parsing each string into durations, numbers,
 * enums or formatted ratios. The library handle and its success flag are shared by all calls, so
 * each read applies to whichever file was opened last. CloseMediaInfo releases the handle and
 * clears the flag, so the next query opens the library again.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ToolsHelper.SysLog;
using System.Windows;
using System.Media;
using GarviVo.Converter.MediaEntity;
namespace GarviVo.Converter.MediaInfo
{
    public class MediaInfoTool : IDisposable
    {
        /// <summary>
        /// Created lazily and returned by getInstence; the private constructor keeps other code
        /// from making more instances.
        /// </summary>
        private static MediaInfoTool _instence = null;
        private MediaTypeDll MediaType = null;
        /// <summary>
        /// True only after OpenMediaInfo got a non-empty version string; both query methods test it
        /// to decide whether to open the library and whether to read anything.
        /// </summary>
        private bool IsInitSuccesss = false;
        private MediaInfoTool() { }
        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static MediaInfoTool getInstence()
        {
            if (_instence == null)
            {
                _instence = new MediaInfoTool();
                return _instence;
            }
            return _instence;
        }
        public void OpenMediaInfo()
        {
            MediaType = new MediaTypeDll();
            // An empty version string is taken to mean the library did not load, so the handle is
            // dropped and the flag stays false; the query methods then return the MediaFile
            // without any probed fields.
            if (MediaType.Option("Info_Version", "").Length == 0)
            {
                MediaType = null;
                IsInitSuccesss = false;
                return;
            }
            MediaType.Option("Info_Parameters");
            MediaType.Option("Info_Codecs");
            IsInitSuccesss = true;
        }
        /// <summary>
        /// Clearing the flag before closing makes the next GetMediaInfo or GetDownLoadMediaInfo
        /// call OpenMediaInfo again.
        /// </summary>
        public void CloseMediaInfo()
        {
            if (MediaType != null)
            {
                IsInitSuccesss = false;
                MediaType.Close();
                MediaType = null;
            }
        }

        /// <summary>
        /// 获取当前媒体文件信息（编辑）
        /// </summary>
        /// <param name="mediaPath"></param>
        /// <returns></returns>
        public MediaFile GetMediaInfo(string mediaPath)
        {
            MediaFile fn = new MediaFile(mediaPath);
            // Opens the library on first use; an exception from OpenMediaInfo is only logged,
            // which leaves the flag false and returns the result without probed fields.
            if (!IsInitSuccesss)
            {
                LogMessager.WriteDebug("OpenMediaInfo start");
                try
                {
                    this.OpenMediaInfo();
                }
                catch (Exception ex)
                {
                    LogMessager.WriteDebug(string.Format("OpenMediaInfo exception {0}", ex.Message));

                }
                LogMessager.WriteDebug(string.Format("OpenMediaInfo end, IsInitSuccesss is {0}", this.IsInitSuccesss?"True":"False"));
            }


            #region
            if (IsInitSuccesss)
            {
                MediaType.Open(mediaPath);

                fn.RawInfo = "";
                //媒体类型
                if (MediaType.MediaKind == MediaTypes.Audio)
                {
                    fn.MediaType = MediaTypeEnum.Audio;

                }
                else if (MediaType.MediaKind == MediaTypes.AudioAndVideo)
                {
                    fn.MediaType = MediaTypeEnum.Video;

                }
                else if (MediaType.MediaKind == MediaTypes.Video)
                {
                    fn.MediaType = MediaTypeEnum.Video;

                }
                else
                {
                    fn.MediaType = MediaTypeEnum.Unknown;
                }
                //时常
                string value = MediaType.Get(StreamKind.General, 0, "Duration");
                // Duration comes in milliseconds; a value with a decimal point is parsed as a
                // double, so "12345.6" gives 12.3456 seconds, and other values are parsed as whole
                // numbers. A parse failure is logged and Duration is not set here.
                if (!string.IsNullOrEmpty(value))
                {
                    try
                    {
                        if (value.Contains("."))
                        {
                            fn.Duration = TimeSpan.FromMilliseconds(Convert.ToDouble(value));
                        }
                        else
                        {
                            fn.Duration = TimeSpan.FromMilliseconds((double)Convert.ToInt64(value));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Convert Milliseconds Exception:" + ex.Message);
                    }
                }
                else
                {
                    fn.Duration = TimeSpan.FromMilliseconds(0.0);
                }
                //视频度
                value = MediaType.Get(StreamKind.Video, 0, "BitRate");
                // Divides the video bit rate by 1024 using integer division, so "1500000" becomes
                // 1464; an empty value gives 0.
                fn.BitRate = Convert.ToInt64(string.IsNullOrEmpty(value) ? "0" : value) / 1024;
                //音频格式
                fn.RawAudioFormat = "";
                // The audio format is lowercased before matching, and "mp" is tested first, so
                // "MPEG Audio" maps to MP; "aac" or "acc" maps to AAC.
                value = MediaType.Get(StreamKind.Audio, 0, "Format").ToLower();
                if (!string.IsNullOrEmpty(value))
                {
                    if (value.Contains("mp"))
                    {
                        fn.AudioFormat = MediaFormatEnum.MP;
                    }
                    else if (value.Contains("acc") || value.Contains("aac"))
                    {
                        fn.AudioFormat = MediaFormatEnum.AAC;
                    }
                    else
                    {
                        fn.AudioFormat = MediaFormatEnum.Unknown;
                    }
                }
                else
                {
                    fn.AudioFormat = MediaFormatEnum.Unknown;
                }

                //视频格式

                fn.RawVideoFormat = "";
                // Unlike the audio format, this value is not lowercased, so only names that
                // contain the lowercase text "h264" or "mpeg4" are recognised.
                value = MediaType.Get(StreamKind.Video, 0, "Format");
                if (!string.IsNullOrEmpty(value))
                {
                    if (value.Contains("h264"))
                    {
                        fn.VideoFormat = MediaFormatEnum.H264;
                    }
                    else if (value.Contains("mpeg4"))
                    {
                        fn.VideoFormat = MediaFormatEnum.MPEG4;
                    }
                    else
                    {
                        fn.VideoFormat = MediaFormatEnum.Unknown;
                    }
                }
                else
                {
                    fn.VideoFormat = MediaFormatEnum.Unknown;
                }
                //视频宽度
                value = MediaType.Get(StreamKind.Video, 0, "Width");
                // Each numeric field here falls back to "0" when the library returns an empty
                // string; a non-numeric string makes Convert throw out of this method.
                fn.Width = Convert.ToInt32(string.IsNullOrEmpty(value) ? "0" : value);
                //视频高度
                value = MediaType.Get(StreamKind.Video, 0, "Height");
                fn.Height = Convert.ToInt32(string.IsNullOrEmpty(value) ? "0" : value);
                //视频帧率
                value = MediaType.Get(StreamKind.Video, 0, "FrameRate");
                fn.FrameRate = Convert.ToDouble(string.IsNullOrEmpty(value) ? "0" : value);
                //视频总帧数
                value = MediaType.Get(StreamKind.Video, 0, "FrameCount");
                fn.TotalFrames = Convert.ToInt64(string.IsNullOrEmpty(value) ? "0" : value);
                //音频比特率 audioBitrate
                value = MediaType.Get(StreamKind.Audio, 0, "BitRate");
                fn.AudioBitRate = Convert.ToDouble(string.IsNullOrEmpty(value) ? "0" : value);
                //视频比特率 videoBitrate
                value = MediaType.Get(StreamKind.Video, 0, "BitRate");
                fn.VideoBitRate = Convert.ToDouble(string.IsNullOrEmpty(value) ? "0" : value);
                
                //视频 Ratation
                value = MediaType.Get(StreamKind.Video, 0, "Rotation");
                // Rotation is stored as the raw string, with no parsing.
                fn.VideoRatation = value;//视频Ratation
                value = MediaType.Get(StreamKind.Audio, 0, "SamplingRate");
                //匹配并获得数字

                Regex regex = new Regex(@"(\d)*", RegexOptions.Compiled);
                // The pattern also matches empty runs, so the loop skips empty matches and keeps
                // the first run of digits that fits in a long; "48000" gives a SamplingRate of
                // 48000.
                MatchCollection mc = regex.Matches(value);
                if (mc != null && mc.Count > 0)
                {
                    foreach (Match m in mc)
                    {
                        if (!string.IsNullOrEmpty(m.Value))
                        {
                            try
                            {
                                fn.SamplingRate = Convert.ToInt64(m.Value);
                                break;
                            }
                            catch
                            {
                                continue;
                            }

                        }
                    }
                }
                else
                {
                    // 44100 is assigned only when the match collection is empty.
                    fn.SamplingRate = 44100;
                }

                value = MediaType.Get(StreamKind.Video, 0, "PixelAspectRatio");
                if (!string.IsNullOrEmpty(value))
                {
                    // Ratios are written as the library's value over 1, so a value of "1.778"
                    // becomes "1.778:1"; an empty value leaves an empty string.
                    fn.SAR = string.Format("{0}:{1}", value, 1);
                }
                else
                {
                    fn.SAR = "";
                }
                value = MediaType.Get(StreamKind.Video, 0, "DisplayAspectRatio");
                if (!string.IsNullOrEmpty(value))
                {
                    fn.DAR = string.Format("{0}:{1}", value, 1);
                }
                else
                {
                    fn.DAR = "";
                }

                // When the video stream gives no display ratio, the image stream is queried with
                // the ":Height" key, and any value it returns is formatted the same way.
                if (string.IsNullOrEmpty(fn.DAR))
                {
                    value = MediaType.Get(StreamKind.Image, 0, ":Height");
                    if (!string.IsNullOrEmpty(value))
                    {
                        fn.DAR = string.Format("{0}:{1}", value, 1);
                    }
                    else
                    {
                        fn.DAR = "";
                    }
                }

                // Marks the whole duration, from 0 to Duration in seconds, as the range to
                // convert; InfoGathered records that probing ran.
                fn.ConvertStart = 0;
                fn.ConvertLength = fn.Duration.TotalSeconds;
                fn.InfoGathered = true;

            }
            #endregion

            return fn;
        }

        /// <summary>
        /// 获取远程媒体文件信息(视频下载)
        /// </summary>
        /// <param name="mediaPath"></param>
        /// <returns></returns>
        public MediaFile GetDownLoadMediaInfo(string mediaPath)
        {
            // A lighter probe that reads only the duration, file size and resolution.
            MediaFile fn = new MediaFile(mediaPath);
            if (!IsInitSuccesss)
            {
                LogMessager.WriteDebug("OpenMediaInfo start");
                try
                {
                    this.OpenMediaInfo();
                }
                catch (Exception ex)
                {
                    LogMessager.WriteDebug(string.Format("OpenMediaInfo exception {0}", ex.Message));

                }
                LogMessager.WriteDebug(string.Format("OpenMediaInfo end, IsInitSuccesss is {0}", this.IsInitSuccesss ? "True" : "False"));
            }
            if (IsInitSuccesss)
            {
                this.MediaType.Open(mediaPath);
                //获取媒体长度
                var duration = MediaType.Get(StreamKind.General, 0, "Duration");
                // Here the fractional part of the duration is cut off as text before parsing, so
                // "12345.678" becomes 12345 milliseconds.
                if (duration.Contains('.'))
                {
                    fn.Duration = TimeSpan.FromMilliseconds((double)Convert.ToInt64(string.IsNullOrEmpty(duration) ? "0" : duration.Substring(0,duration.IndexOf('.'))));
                }
                else
                {
                    fn.Duration = TimeSpan.FromMilliseconds((double)Convert.ToInt64(string.IsNullOrEmpty(duration) ? "0" : duration));
                }
                fn.ConvertLength = fn.Duration.TotalSeconds;
                //获取文件大小
                var fileSize = MediaType.Get(StreamKind.General, 0, "FileSize");
                // File size is parsed with long.Parse; an empty value gives 0.
                fn.FileLength = !string.IsNullOrEmpty(fileSize) ? long.Parse(fileSize) : 0l;


                //获取宽高
                string width=MediaType.Get(StreamKind.Video, 0, "Width");
                string height=MediaType.Get(StreamKind.Video, 0, "Height");
                // VideoResolution is set only when both dimensions are present, for example "1920
                // X 1080"; otherwise it is left as it was.
                if (!string.IsNullOrEmpty(width) && !string.IsNullOrEmpty(height))
                {
                    fn.VideoResolution = width + " X "+height;
                }
                fn.InfoGathered = true;
            }

            return fn;
        }


        /// <summary>
        /// Dispose only forces a garbage collection; it does not close the library handle, which
        /// CloseMediaInfo does.
        /// </summary>
        public void Dispose()
        {
            GC.Collect();
        }
    }
}
