/*
 * Sec25 and Sec40 equal their length in seconds; SecRest uses -1 instead.
 */
using System;

namespace GarviVo.Converter.DeviceConfig
{
    /// <summary>
    /// 铃声时长枚举，40秒，25秒，剩余时间
    /// </summary>
    public enum RingtoneSizeEnum
    {
        SecRest=-1,
        Sec25 = 25,
        Sec40 = 40
    }
}
