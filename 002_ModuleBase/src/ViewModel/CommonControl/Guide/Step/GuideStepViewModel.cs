using Module.Base.Enums;
using Module.Base.Model.Other.EntityModel;
using Module.Base.ViewModel.Module;
using Prism.Regions;
using Project.Enums.Control;
using System.Windows.Media;

namespace Module.Base.ViewModel.CommonControl.Guide.Step
{
    /// <summary>
    /// Shows the steps of one guide (recovery, wipe, download mode, ...) for the phone chosen on the
    /// guide page. The texts and pictures are looked up by guide and phone:
    /// "Guide_{guide}_{phone}" and "IMG_Guide_{guide}_{phone}" (the phone is the key pressed for
    /// the recovery and download guides, else the brand).
    /// </summary>
    public class GuideStepViewModel : ModuleBase
    {
        private StepGuideParameter stepParameter;
        private string guideTip;
        private ImageSource guideImage;

        public StepGuideParameter StepParameter
        {
            get { return stepParameter; }
            set { SetProperty(ref stepParameter, value); }
        }

        public string GuideTip
        {
            get { return guideTip; }
            set { SetProperty(ref guideTip, value); }
        }

        public ImageSource GuideImage
        {
            get { return guideImage; }
            set { SetProperty(ref guideImage, value); }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            StepParameter = GetNavigateParameterValue<StepGuideParameter>(NavigationParameter.GuideParameter);
            if (StepParameter == null)
            {
                return;
            }
            string key = GetStepKey(StepParameter);
            GuideTip = GetResourceValue($"Guide_{key}");
            GuideImage = GetImageSourceValue($"IMG_Guide_{key}");
        }

        /// <summary>
        /// "Recovery_Samsung_With_Home", "Wipe_Xiaomi", ...
        /// </summary>
        public static string GetStepKey(StepGuideParameter parameter)
        {
            switch (parameter.GuideEnum)
            {
                case GuideEnum.Recovery:
                case GuideEnum.Download:
                    return $"{parameter.GuideEnum}_{parameter.OperateEnum}";
                default:
                    return $"{parameter.GuideEnum}_{parameter.BrandEnum}";
            }
        }
    }
}
