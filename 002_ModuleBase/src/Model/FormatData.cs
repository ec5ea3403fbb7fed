/*
 * Groups the export formats offered for one data category and tracks which one is selected. The
 * constructor starts with an empty FormatType list, which callers fill with FormatModel items.
 * SetDefault then marks the configured format, or the first one, as selected. Replacing the list
 * raises a property change, but adding items to it does not.
 */
using Prism.Mvvm;
using Project.Enums.Data;
using System;
using System.Linq;
using System.Collections.Generic;
using Utilities.Config;

namespace Module.Base.Model
{
    /// <summary>
    /// 备份格式底层数据
    /// </summary>
    public class FormatData : BindableBase
    {
        /// <summary>
        /// 显示类型名称
        /// </summary>
        private string _TypeName;
        /// <summary>
        /// 显示类型名称
        /// </summary>
        public string TypeName
        {
            get { return _TypeName; }
            set { SetProperty(ref this._TypeName, value); }
        }

        /// <summary>
        /// 备份类型枚举值
        /// </summary>
        public DataCategory EnumFormatType { get; set; }

        public CSecondNodeKey SettingKey { get; set; }

        private List<FormatModel> _FormatType;
        /// <summary>
        /// 备份格式
        /// </summary>
        public List<FormatModel> FormatType
        {
            get { return _FormatType; }
            set { SetProperty(ref this._FormatType, value); }
        }




        public FormatData(DataCategory category)
        {
            EnumFormatType = category;
            FormatType = new List<FormatModel>();
        }

        /// <summary>
        /// 设置默认值
        /// </summary>
        /// <param name="format"></param>
        public void SetDefault(string format)
        {
            // Compares against FormatString, which FormatModel builds as a dot plus the enum name,
            // so the argument must include the dot. With no match the first entry is selected, and
            // an empty list makes First throw InvalidOperationException. Other entries are not
            // deselected here.
            var f = FormatType.FirstOrDefault(p => p.FormatString.Equals(format));
            if (f != null)
            {
                f.IsSelected = true;
            }
            else
            {
                FormatType.First().IsSelected = true;
            }
        }
    }
}
