using Module.Base.Enums;
using Project.Enums.Control;

namespace Module.Base.Model.Parameter
{
    /// <summary>
    /// 传递导航界面的参数
    /// </summary>
    public class GuideParameter : NavigateParameterBase
    {
        /// <summary>
        /// 视图所在区域名称
        /// </summary>
        public string NextRegionName { get; set; }

        /// <summary>
        /// Counterpart of NextRegionName for the previous view.
        /// </summary>
        public string PreRegionName { get; set; }

        /// <summary>
        /// 视图页面名称
        /// </summary>
        public NavigationName NextViewName { get; set; }

        /// <summary>
        /// Counterpart of NextViewName for the previous view.
        /// </summary>
        public NavigationName PreViewName { get; set; }

        /// <summary>
        /// 品卡类型；苹果/安卓/下一个品牌
        /// </summary>
        public BrandEnum BrandEnum { get; set; }

        /// <summary>
        /// 当前所选数据的英文文本拼接；
        /// 格式：英文逗号隔开数据类型
        /// </summary>
        public string SelectedCategoryString { get; set; }
    }
}
