using System;

namespace GarviVo.Converter.MediaEntity
{
    /// <summary>
    /// 媒体类型枚举
    /// </summary>
    public enum MediaTypeEnum
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// 音频
        /// </summary>
        Audio = 1,
        /// <summary>
        /// 视频
        /// </summary>
        Video = 2,
        /// <summary>
        /// 铃声
        /// </summary>
        Ringtone = 3

    }
}
