/*
 * Two conversion quality levels; LowQuality is 0, the default value.
 */
using System;

namespace GarviVo.Converter.MediaEntity
{
    /// <summary>
    /// 转换设置质量高低枚举
    /// </summary>
    public enum QualityTypeEnum
    {
        LowQuality = 0,
        HighQuality = 1
    }
}
