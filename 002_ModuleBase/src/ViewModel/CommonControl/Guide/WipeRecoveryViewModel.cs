/*
 * Shows the wipe guide and moves on by itself once a USB device starts connecting. On navigation
 * it enables the back and home buttons, subscribes to the connecting event, and navigates the step
 * view into the "Guide_Wipe_Content" region, tagged with the guide's brand. Leaving the view
 * unsubscribes again. The first connecting event then navigates to the next region and view named
 * in GuideParameter.
 */
using Module.Base.Enums;
using Module.Base.Model.Other.EntityModel;
using Module.Base.ViewModel.Module;
using Project.Enums.Control;
using Prism.Regions;
using Service.Android.Connection;
using Service.Android;
using Project.AndroidData.Connect;
using Project.Enums.Control.ConfirmWindow;
using Module.Base.Model.Parameter;
using Prism.Commands;

namespace Module.Base.ViewModel.CommonControl.Guide
{
    public class WipeRecoveryViewModel : GuideViewModelBase
    {
        public DelegateCommand CommandHelp { get; set; }
        /// <summary>
        /// Guards against several connecting events in one visit, so the forward navigation happens
        /// at most once per visit.
        /// </summary>
        private bool _jumpNext = false;

        public WipeRecoveryViewModel()
        {
            CommandHelp = new DelegateCommand(OnCommandHelp);
        }
        private void OnCommandHelp()
        {
            OpenSupportDialogWindow();
        }
        private void GoToGuideStep(BrandEnum brandEnum)
        {
            AddNavigateParameter(NavigationParameter.GuideParameter,
                new StepGuideParameter()
                {
                    PreRegionName = GuideParameter.PreRegionName,
                    PreNavigationName = GuideParameter.PreViewName,
                    GuideEnum = GuideEnum.Wipe,
                    BrandEnum = brandEnum
                });
            RequestNavigate("Guide_Wipe_Content", NavigationName.GuideStepView);
        }

        private void OnNext()
        { 
            RequestNavigate(GuideParameter.NextRegionName, GuideParameter.NextViewName);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            // Reset on each visit, so coming back to this view can advance again.
            _jumpNext = false;

            // Each visit adds one handler and OnNavigatedFrom removes it, so handlers do not pile
            // up across visits.
            AndroidConnect.Instance.USBDeviceConnectingEvent += Instance_USBDeviceConnectingEvent;
            GoToGuideStep(GuideParameter.BrandEnum);
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            AndroidConnect.Instance.USBDeviceConnectingEvent -= Instance_USBDeviceConnectingEvent;
        }

        private void Instance_USBDeviceConnectingEvent(UsbDevice obj)
        {
            // The device data is not used. Only the first event in a visit navigates.
            if (!_jumpNext)
            {
                _jumpNext = true;
                OnNext();
            }
        }

        public override void OnGoBackEvent()
        {
            OnBack();
        }

    }
}
