/*
 * Media format codes numbered 0 to 7; Unknown is 0, so a default value reads as Unknown.
 */
using System;

namespace GarviVo.Converter.MediaEntity
{
    /// <summary>
    /// 媒体格式枚举
    /// </summary>
    public enum MediaFormatEnum
    {
        Unknown = 0,
        H264 = 1,
        MPEG4 = 2,
        MP = 3,
        AAC = 4,
        GIF = 5,
        noMediaConvert = 6,
        noAudiaConvert = 7
    }
}
