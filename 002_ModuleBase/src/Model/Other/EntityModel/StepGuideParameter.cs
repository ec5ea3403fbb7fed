using Module.Base.Enums;
using Module.Base.Model.Parameter;
using Project.Enums.Control;

namespace Module.Base.Model.Other.EntityModel
{
    /// <summary>
    /// What a guide page hands to the step view it shows: which guide, for which phone, and where
    /// the guide was opened from.
    /// </summary>
    public class StepGuideParameter : NavigateParameterBase
    {
        public GuideEnum GuideEnum { get; set; }

        public OperateEnum OperateEnum { get; set; }

        public BrandEnum BrandEnum { get; set; }

        /// <summary>
        /// True when the guide was opened from the extract module.
        /// </summary>
        public bool IsExtractModule { get; set; }

        public NavigationName PreNavigationName { get; set; }

        public string PreRegionName { get; set; }
    }
}
