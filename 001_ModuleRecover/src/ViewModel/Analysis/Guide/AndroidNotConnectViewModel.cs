/*
 * Runs the no-device guide page: it waits for a device, offers the support dialog and, after a
 * delay, publishes EventSupportTwinkle. OnNavigatedTo builds the recover parameter, subscribes to
 * EventOpenSupport, starts a named timer and hooks RequestCanGoHomeEvent. Leaving by navigation or
 * by a go-home request undoes those same steps, and the back path also unsubscribes from
 * EventOpenSupport. A connected device sends the flow to SwitchMain in the extract or recover
 * region, depending on where the page was entered from.
 */
using Module.Recover.Model;
using Module.Base.Model.Parameter;
using Module.Base.Properties;
using Module.Base.Utilities;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.Base.ViewModel.Module;
using Module.Recover.Enums;
using Prism.Events;
using Prism.Regions;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Events;
using Service.Android.Connection;
using Service.Android.Device;
using System;
using System.Windows;

namespace Module.Recover.ViewModel.Analysis.Guide
{
    public class AndroidNotConnectViewModel : DeviceNotConnectedViewModel
    {
        private RecoverParameterBuilder _recoverParameterBuilder;

        public AndroidNotConnectViewModel()
        {
            _recoverParameterBuilder = new RecoverParameterBuilder();
        }

        /// <summary>
        /// Set in OnNavigatedTo; the handlers below read it, so they depend on the page having been
        /// navigated to first.
        /// </summary>
        private RecoverModuleParameter recoverModuleParameter { get; set; }

        public override void OnDeviceConnected(AdbDevice device)
        {
            // IsFromExtractModule picks the region, so the extract flow stays in its own
            // navigation region.
            if (recoverModuleParameter.IsFromExtractModule)
            {
                RequestNavigate("Extract_SwitchFunction", NavigationName.SwitchMain);
                return;
            }
            RequestNavigate("Recover_SwitchFunction", NavigationName.SwitchMain);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            GetEvent<EventOpenSupport>().Subscribe(OnOpenSupport);  //订阅顶部topbar上的帮助菜单

            this.HelpFontWeight = FontWeights.Bold;
            recoverModuleParameter = _recoverParameterBuilder.Get(this.ModuleParameter);
            recoverModuleParameter.ExtractModuleParamwter = this.ModuleParameter;
            this.AddNavigateParameter(NavigationParameter.Param, recoverModuleParameter);
            //指示灯在10秒之后打开
            TimerCenter.Instance.StartTimer("Module_Recover_Device_NotConnect", 10, this.OnTimerCallBack);

            // Paired with the removals in OnNavigatedFrom and the go-home handler, so each visit
            // keeps exactly one subscription.
            this.ModuleParameter.RequestCanGoHomeEvent += this.ModuleParameter_RequestCanGoHomeEvent;
        }

        private void OnOpenSupport(bool TopRightClick)
        {
            // Deep, WhatsApp and Quick all report the same origin text; any other FunctionType
            // sends an empty string.
            string from = "";
            switch (recoverModuleParameter.FuntionType)
            {
                case FunctionType.Deep:
                case FunctionType.WhatsApp:
                case FunctionType.Quick:
                    from = $"From:No Device";
                    break;
            }
            OpenSupportDialogWindow(2, true, from);

        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            GetEvent<EventSupportTwinkle>().Publish(false);
            GetEvent<EventOpenSupport>().Unsubscribe(OnOpenSupport);
            this.ModuleParameter.RequestCanGoHomeEvent -= this.ModuleParameter_RequestCanGoHomeEvent;
            TimerCenter.Instance.StopTimer("Module_Recover_Device_NotConnect");
            base.OnNavigatedFrom(navigationContext);
        }

        /// <summary>
        /// Does the same teardown as OnNavigatedFrom when going home is requested, and returns true
        /// to allow it. It also unhooks itself, so it runs at most once per visit.
        /// </summary>
        private bool ModuleParameter_RequestCanGoHomeEvent()
        {
            GetEvent<EventSupportTwinkle>().Publish(false);
            GetEvent<EventOpenSupport>().Unsubscribe(OnOpenSupport);
            this.ModuleParameter.RequestCanGoHomeEvent -= this.ModuleParameter_RequestCanGoHomeEvent;
            TimerCenter.Instance.StopTimer("Module_Recover_Device_NotConnect");
            return true;
        }

        /// <summary>
        /// Stopping the timer inside its own callback means the blink signal is published at most
        /// once per timer start.
        /// </summary>
        private void OnTimerCallBack(object sender, EventArgs e)
        {
            TimerCenter.Instance.StopTimer("Module_Recover_Device_NotConnect");
            GetEvent<EventSupportTwinkle>().Publish(true);
        }

        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            this.GetEvent<EventOpenSupport>().Unsubscribe(OnOpenSupport);
            if (recoverModuleParameter.IsFromExtractModule)
            {
                // Extract-module entry gets its original parameter back; other entries return to
                // their function's start page.
                this.AddNavigateParameter(NavigationParameter.Param, recoverModuleParameter.ExtractModuleParamwter);
                RequestNavigate("Extract_SwitchFunction", NavigationName.ExcractSelectAndroidPhone);
                return;
            }
            switch (recoverModuleParameter.FuntionType)
            {
                case FunctionType.WhatsApp:
                    RequestNavigate("Recover_SwitchFunction", NavigationName.WhatsApp_Main);
                    break;
                case FunctionType.Quick:
                    RequestNavigate("Recover_SwitchFunction", NavigationName.QR_Main);
                    break;
                case FunctionType.Deep:
                    RequestNavigate("Recover_SwitchFunction", NavigationName.DR_Main);
                    break;
            }
        }

        /// <summary>
        /// Uses the same origin text and dialog call as OnOpenSupport, but is reached from the
        /// guide's help action instead of the top-bar menu.
        /// </summary>
        public override void OnGuideConnectHelp()
        {
            string from = "";
            switch (recoverModuleParameter.FuntionType)
            {
                case FunctionType.Deep:
                case FunctionType.WhatsApp:
                case FunctionType.Quick:
                    from = $"From:No Device";
                    break;
            }
            OpenSupportDialogWindow(2, true, from);
        }
    }
}
