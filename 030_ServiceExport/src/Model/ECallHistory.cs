using System;

namespace Service.Export.Model
{
    /// <summary>
    /// A single call entry; Duration is in whole seconds and cannot be negative.
    /// </summary>
    public class ECallHistory
    {
        /// <summary>
        /// 电话号码
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime? CreateDateTime { get; set; }

        /// <summary>
        /// 呼叫时长，单位：秒
        /// </summary>
        public uint Duration { get; set; }

        /// <summary>
        /// 联系人类型
        /// </summary>
        public Enums.ECallLogType Type { get; set; }
    }
}
