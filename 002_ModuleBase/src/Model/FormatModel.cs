/*
 * Wraps one export format and keeps a dot-prefixed text form of it. The private Format setter, run
 * from the constructor, writes FormatString as '.' plus the enum name. Assigning FormatString
 * directly does not change Format.
 */
using Utilities.Config;
using Utilities.FileOperation;

namespace Module.Base.Model
{
    /// <summary>
    /// 备份格式元数据
    /// </summary>
    public class FormatModel : ModelBase
    {
        /// <summary>
        /// 对应的格式
        /// </summary>
        public string FormatString { get; set; }

        private ExportFormatType format;
        /// <summary>
        /// 对应的格式
        /// </summary>
        public ExportFormatType Format
        {
            get=>format;
            private set
            {
                FormatString = $".{value}";
                format = value;
            }
        }

        

        public FormatModel(ExportFormatType formatType)
        {
            this.Format = formatType;
        }
    }
}
