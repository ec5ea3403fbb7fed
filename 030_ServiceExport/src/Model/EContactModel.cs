using System;
using System.Collections.Generic;

namespace Service.Export.Model
{
    /// <summary>
    /// Contact record for export. The constructor fills every multi-value list, so exporters can
    /// iterate them without null checks unless a setter later replaces a list with null.
    /// </summary>
    public class EContactModel : EModelBase
    {
        public EContactModel()
        {
            PhoneNumber = new List<KeyValue>();
            Email = new List<KeyValue>();
            InstantMessaging = new List<KeyValue>();
            FullAddresses = new List<KeyValue>();
            RelatedPerson = new List<KeyValue>();
            Website = new List<KeyValue>();
        }

        /// <summary>
        /// 全名
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 名
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// 中间名
        /// </summary>
        public string MiddleName { get; set; }

        /// <summary>
        /// 姓
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Note { get; set; }

        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// 公司部门
        /// </summary>
        public string CompanyDepartment { get; set; }

        /// <summary>
        /// 公司职位
        /// </summary>
        public string CompanyPosition { get; set; }

        /// <summary>
        /// 生日
        /// </summary>
        public DateTime? Birthday { get; set; }

        /// <summary>
        /// 如果时间无法转换，将会导出Birthday原始字符串
        /// </summary>
        public string BirthdayString { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public byte[] Head { get; set; }

        /// <summary>
        /// 电话号码
        /// </summary>
        public List<KeyValue> PhoneNumber { get; set; }

        /// <summary>
        /// 电子邮件
        /// </summary>
        public List<KeyValue> Email { get; set; }

        /// <summary>
        /// IM账号
        /// </summary>
        public List<KeyValue> InstantMessaging { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public List<KeyValue> FullAddresses { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public List<KeyValue> RelatedPerson { get; set; }

        /// <summary>
        /// 网址
        /// </summary>
        public List<KeyValue> Website { get; set; }
    }

    /// <summary>
    /// Label and value pair used by the contact lists, such as a phone type and its number.
    /// </summary>
    public class KeyValue
    {
        private string key;
        public string Key
        {
            // Key never returns null: a null or empty key is stored back as an empty string on
            // first read. Value has no such guard and may be null.
            get
            {
                if (string.IsNullOrEmpty(key))
                    key = "";
                return key;
            }
            set
            {
                key = value;
            }
        }
        public string Value { get; set; }
    }
}
