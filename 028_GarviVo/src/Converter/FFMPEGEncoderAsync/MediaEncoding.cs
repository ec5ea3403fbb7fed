/*
 * Builds the ffmpeg option string that goes between the input and output paths of a conversion.
 * CreateParams picks a private builder by target format and quality, or by ringtone length. Each
 * builder fills a fixed template from the shared bitrate and sampling constants and ends its
 * string with a space.
 */
using System;
using System.Globalization;
using GarviVo.Converter.MediaEntity;
namespace GarviVo.Converter.FFMPEGEncoderAsync
{
    public class MediaEncoding
    {
        /// <summary>
        /// Bitrate and sampling values are strings in ffmpeg notation, where "700k" means 700
        /// kbit/s. The fields are public and not readonly, so assigning one changes every option
        /// string built afterwards.
        /// </summary>
        public static string Video500Bitrate = "500k";
        public static string Video700Bitrate = "700k";
        public static string Video900Bitrate = "900k";
        public static string Video1000Bitrate = "1000k";
        public static string Video1300Bitrate = "1300k";
        public static string Video1500Bitrate = "1500k";
        public static string Video1600Bitrate = "1600k";
        public static string Video1800Bitrate = "1800k";
        public static string Video2100Bitrate = "2100k";
        public static string Video2500Bitrate = "2500k";
        public static string LLQAudioBitrate = "96k";
        public static string LQAudioBitrate = "128k";
        public static string HQAudioBitrate = "256k";
        public static string LQAudioSamplingFrequency = "44100";
        public static string HQAudioSamplingFrequency = "48000";

        /// <summary>
        /// 创建视频转换参数串
        /// </summary>
        /// <param name="bitrate"></param>
        /// <param name="size"></param>
        /// <param name="qualitytype"></param>
        /// <param name="convertmediatype"></param>
        /// <returns></returns>
        public static string CreateParams(string bitrate, string size, double startSec, double length, QualityTypeEnum qualitytype, MediaFormatEnum convertmediatype, bool isRingtone = false)
        {
            // For ordinary media, bitrate and size are used only by the video and GIF builders,
            // and startSec and length are read only for ringtones. A format with no case here,
            // such as noMediaConvert, yields an empty string, and iTunesConverter.Convert then
            // passes only the input and output paths to ffmpeg.
            string Params = "";
            if (!isRingtone)
            {
                switch (convertmediatype)
                {
                    case MediaFormatEnum.H264:
                        if (qualitytype == QualityTypeEnum.LowQuality)
                        {
                            Params = H264LowQuality(bitrate, size);
                        }
                        else
                        {
                            Params = H264HighQuality(bitrate, size);
                        }
                        break;
                    case MediaFormatEnum.MPEG4:
                        if (qualitytype == QualityTypeEnum.LowQuality)
                        {
                            Params = MPEG4LowQuality(bitrate, size);
                        }
                        else
                        {
                            Params = MPEG4HighQuality(bitrate, size);
                        }
                        break;
                    case MediaFormatEnum.MP:
                        if (qualitytype == QualityTypeEnum.LowQuality)
                        {
                            Params = MPLowQuality();
                        }
                        else
                        {
                            Params = MPHighQuality();
                        }
                        break;
                    case MediaFormatEnum.AAC:
                        if (qualitytype == QualityTypeEnum.LowQuality)
                        {
                            Params = AACLowQuality();
                        }
                        else
                        {
                            Params = AACHighQuality();
                        }
                        break;
                    case MediaFormatEnum.GIF:
                        Params = GIFQuality(size);
                        break;
                    default:
                        Params = "";
                        break;
                }
            }
            else
            {
                // Clips of 40 s or more use the 128k or 256k ringtone template, depending on
                // quality; shorter clips always use the 96k template, whatever the quality. For
                // startSec 90 and length 25 the result is "-y -vn -ab 96k -ar 44100 -ss 90 -t 25
                // -acodec libvo_aacenc ".
                if(length >= 40)
                {
                    if (qualitytype == QualityTypeEnum.LowQuality)
                    {
                        Params = RingtoneLowQuality(startSec, length);
                    }
                    else
                    {
                        Params = RingtoneHighQuality(startSec, length);
                    }
                }
                else
                {
                    Params = RingtoneLLowQuality(startSec, length);
                }
            }
            return Params;
        }

        #region 视频转换参数
        /// <summary>
        /// For bitrate "700k" and size "640x480" this yields "-y -vcodec libx264 -r 30000/1001 -q 5
        /// -b:v 700k -ab 128k -ar 44100 -s 640x480 -acodec libvo_aacenc ". Here -y overwrites the
        /// target and -r fixes the frame rate at 30000/1001.
        /// </summary>
        private static string H264LowQuality(string bitrate, string size)
        {
            return string.Format("-y -vcodec libx264 -r 30000/1001 -q 5 -b:v {0} -ab {1} -ar {2} -s {3} -acodec libvo_aacenc ", bitrate, LQAudioBitrate, LQAudioSamplingFrequency, size);
        }
        /// <summary>
        /// The high-quality video templates differ from the low-quality ones in two ways: a lower
        /// -q value (3 instead of 5 for H264, 2 instead of 4 for MPEG4) and no -ar, which leaves
        /// the audio sampling rate to ffmpeg.
        /// </summary>
        private static string H264HighQuality(string bitrate, string size)
        {
            return string.Format("-y -vcodec libx264 -r 30000/1001 -q 3 -b:v {0} -ab {1} -s {2} -acodec libvo_aacenc ", bitrate, LQAudioBitrate, size);
        }
        private static string MPEG4LowQuality(string bitrate, string size)
        {
            // The mpeg4 templates pass -strict -2, which lets ffmpeg use encoders it marks
            // experimental, and they name no audio codec, so ffmpeg picks the audio encoder for
            // the output container.
            return string.Format("-y -vcodec mpeg4 -r 30000/1001 -q 4 -b:v {0} -ab {1} -ar {2} -s {3} -strict -2 ", bitrate, LQAudioBitrate, LQAudioSamplingFrequency, size);
        }
        private static string MPEG4HighQuality(string bitrate, string size)
        {
            return string.Format("-y -vcodec mpeg4 -r 30000/1001 -q 2 -b:v {0} -ab {1} -s {2} -strict -2 ", bitrate, LQAudioBitrate, size);
        }
        /// <summary>
        /// 设置Mp3参数
        /// </summary>
        /// <returns></returns>
        private static string MPLowQuality()
        {
            // The audio templates add -vn so no video stream is written. The MP pair names
            // libmp3lame, while the AAC pair names no codec and relies on ffmpeg's choice for the
            // target extension.
            return string.Format("-y -vn -ab {0} -ar {1} -acodec libmp3lame ", LQAudioBitrate, LQAudioSamplingFrequency);
        }
        private static string MPHighQuality()
        {
            return string.Format("-y -vn -ab {0} -acodec libmp3lame ", HQAudioBitrate);
        }
        /// <summary>
        /// 设置aac参数
        /// </summary>
        /// <returns></returns>
        private static string AACLowQuality()
        {
            return string.Format("-y -vn -ab {0} -ar {1} ", LQAudioBitrate, LQAudioSamplingFrequency);
        }
        private static string AACHighQuality()
        {
            return string.Format("-y -vn -ab {0} ", HQAudioBitrate);
        }
        /// <summary>
        /// 生成铃声编码参数
        /// </summary>
        /// <returns></returns>
        private static string RingtoneLowQuality(double startSec, double length)
        {
            // startSec and length are formatted with the invariant culture, so a fractional value
            // is always written with a period decimal separator.
            return string.Format(CultureInfo.InvariantCulture, "-y -vn -ab {0} -ar {1} -ss {2} -t {3} -acodec libvo_aacenc ", LQAudioBitrate, LQAudioSamplingFrequency, startSec, length);
        }
        private static string RingtoneHighQuality(double startSec, double length)
        {
            return string.Format(CultureInfo.InvariantCulture, "-y -vn -ab {0} -ss {1} -t {2} -acodec libvo_aacenc ", HQAudioBitrate, startSec, length);
        }

        private static string RingtoneLLowQuality(double startSec, double length)
        {
            return string.Format(CultureInfo.InvariantCulture, "-y -vn -ab {0} -ar {1} -ss {2} -t {3} -acodec libvo_aacenc ", LLQAudioBitrate, LQAudioSamplingFrequency, startSec, length);
        }
        /// <summary>
        /// GIF output forces the gif muxer with -f and scales to the given size; the frame rate and
        /// other settings come from ffmpeg's defaults.
        /// </summary>
        private static string GIFQuality(string size)
        {
            return string.Format("-s {0} -f gif ", size);
        }
        #endregion
    }
}
