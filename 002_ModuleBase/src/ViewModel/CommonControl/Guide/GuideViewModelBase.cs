/*
 * Shared base for the guide view models. On each navigation it loads the GuideParameter that
 * subclasses read for their regions, brand and back targets.
 */
using Module.Base.Enums;
using Module.Base.Model.Other.EntityModel;
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.Module;
using Project.Enums.Control;
using Prism.Regions;
using Prism.Commands;
using Service.Android.Connection;
using Service.Android;
using Project.AndroidData.Connect;

namespace Module.Base.ViewModel.CommonControl.Guide
{
    public class GuideViewModelBase : ModuleBase
    {
        protected GuideParameter GuideParameter;

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Set after the base call, so overrides call base.OnNavigatedTo before reading
            // GuideParameter.
            GuideParameter = GetNavigateParameterValue<GuideParameter>(NavigationParameter.GuideParameter);
        }

    }
}
