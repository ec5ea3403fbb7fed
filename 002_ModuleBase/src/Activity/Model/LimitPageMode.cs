using Module.Base.Activity.Enum;
using Module.Base.Utilities;

namespace Module.Base.Activity.Model
{
    /// <summary>
    /// Carries where a limit page was opened from, as a page and an OpenFrom value, and which
    /// module it concerns.
    /// </summary>
    public class LimitPageMode
    {
        /// <summary>
        /// OpenFrom
        /// </summary>
        public PageType FromPage { get; set; }
        /// <summary>
        /// 来源
        /// </summary>
        public OpenFrom OpenFrom { get; set; } 
        /// <summary>
        /// 功能模块
        /// </summary>
        public FunctionModel FunctionModel { get; set; }
        /// <summary>
        /// 是否超过了限制计数
        /// </summary>
        public bool IsOverCount
        {
            get; set;
        }
    }
}
