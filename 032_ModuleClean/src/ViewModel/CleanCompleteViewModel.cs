/*
 * Shows the result page after a clean run. The title, tip and buttons come from IsTransferSuccess
 * and from the success count kept in ResultDataManager. A tracking event records whether the run
 * fully succeeded, partly succeeded or failed. After a successful run the left button returns
 * home, and after a failed one it reopens the data display page to try again. The right button
 * always returns home. A successful run also raises the stored "clean" use count while it is below
 * 3.
 */
using CommonServiceLocator;
using Core.Tracing.Enum;
using Module.Base.Model;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.View;
using Module.Base.ViewModel.Complete;
using Module.Base.ViewModel.Transmisstion;
using Module.Clean.Model;
using Prism.Regions;
using Project.Enums.Control;
using Project.AndroidData.Connect;
using Service.Android.Clean;
using Service.Android.Connection;
using Service.DllResSvrLibrary;
using Utilities.AppTool;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Utilities.UnitConversion;

namespace Module.Clean.ViewModel
{
    public class CleanCompleteViewModel : CompletedBaseViewModel
    {
        public override void OnCommandLeftButton()
        {
           
            CleanModuleParameter cleanModuleParameter = ModuleParameter as CleanModuleParameter;
            // The label sent, "Done" or "Try", matches the page the button opens next.
            ModuleParameter.SubmitAction(EventAction.HOME_PAGE_ELEMENT_ACTIVE_CLICK, TrackingLableType.HOME_PAGE_ELEMENT_LABEL_TYPE_CLICK_COUNT, cleanModuleParameter.CleanType, ModuleParameter.IsTransferSuccess ? "Done" : "Try");

            if (ModuleParameter.IsTransferSuccess)
            {             
                RequestNavigate("Clean_MainView", NavigationName.Clean_Home);
            }
            else
            {
                RequestNavigate("Clean_MainView", NavigationName.Clean_DataDisplay);
            }
        }

        public override void OnCommandRightButton()
        {
            CleanModuleParameter cleanModuleParameter = ModuleParameter as CleanModuleParameter;
            ModuleParameter.SubmitAction(EventAction.HOME_PAGE_ELEMENT_ACTIVE_CLICK, TrackingLableType.HOME_PAGE_ELEMENT_LABEL_TYPE_CLICK_COUNT, cleanModuleParameter.CleanType, "Back");
            RequestNavigate("Clean_MainView", NavigationName.Clean_Home);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            InitUI();

        }

        /// <summary>
        /// 初始化UI，根据是否连接手机设置
        /// </summary>
        private void InitUI()
        {
            CleanModuleParameter cleanModuleParameter = ModuleParameter as CleanModuleParameter;
            // Worked example with TotalCount 5: SuccessCount 5 gives "Successfully", 0 gives
            // "Failure", and 3 gives "Partial Success". Equality is tested first, so TotalCount 0
            // with SuccessCount 0 gives "Successfully".
            string status = cleanModuleParameter.TotalCount == ResultDataManager.Instance.SuccessCount ? "Successfully" : (ResultDataManager.Instance.SuccessCount == 0 ? "Failure" : "Partial Success");
            ModuleParameter.SubmitAction(EventAction.HOME_PAGE_ELEMENT_ACTIVE_CLICK,TrackingLableType.HOME_PAGE_ELEMENT_LABEL_TYPE_APPEAR,cleanModuleParameter.CleanType, status);
            if (ModuleParameter.IsTransferSuccess)
            {
                CompleteTitle = GetResourceValue("Clean_Complete_Success_Title");
                string size = UnitTool.GetFileSizeString(cleanModuleParameter.SuccessSize);
                // The resource text is filled with the number of items cleaned and the readable
                // size string. The failure branch builds its text the same way.
                CompleteTip = GetResourceValue("Clean_Complete_Success_Tip").Format(ResultDataManager.Instance.SuccessCount, size);
                YesConnect = GetResourceValue("Clean_Complete_Success_Button");
                ErrorTipContent = GetResourceValue("Clean_Complete_Failed_Tip");
                ShowNoContent = false;
                IRegisterService service = ServiceLocator.Current.GetInstance<IRegisterService>();
                var useInfo = service.ReadUsedTimes();
                // The count grows only while it is below 3, so it stops at 3. A stored 2 becomes
                // 3, and a stored 3 is left unchanged.
                if (useInfo.Item2 < 3)
                {
                    service.UpdateUsedTimes("clean", useInfo.Item2 + 1);

                }
            }
            else
            {
                CompleteTitle = GetResourceValue("Clean_Complete_Failed_Title");
                string size = UnitTool.GetFileSizeString(cleanModuleParameter.SuccessSize);
                CompleteTip = GetResourceValue("Clean_Complete_Failed_Tip").Format(ResultDataManager.Instance.SuccessCount, size);
                YesConnect = GetResourceValue("Clean_Complete_Failed_Button");
                // The second button is shown only after a failed run. Its text comes from a
                // separate resource.
                ShowNoContent = true;
                NoContent = GetResourceValue("Clean_Complete_Failed_Button1");
                ErrorTipContent = GetResourceValue("Clean_Complete_Failed_Tip");
            }

            // This reads the same object as ModuleParameter through the cast reference, so it is
            // true exactly when the failure branch ran.
            ShowErrorTip = !cleanModuleParameter.IsTransferSuccess;
        }


        protected override void OnCommandFacebookShare()
        {
            base.OnCommandFacebookShare();
            // Share taps are logged under the SHARE category, not the module's own category, with
            // a fixed "Clean Junk" label.
            ModuleParameter.SubmitAction(EventCategory.SHARE, EventAction.FACEBOOK_SHARE_TAP, TrackingLableType.CLEAN_SAHRE_LABEL_TYPE_TAP_COUNT, "Clean Junk");
        }

        protected override void OnCommandTwitterShare()
        {
            base.OnCommandTwitterShare();
            ModuleParameter.SubmitAction(EventCategory.SHARE, EventAction.TWITTER_SHARE_TAP, TrackingLableType.CLEAN_SAHRE_LABEL_TYPE_TAP_COUNT, "Clean Junk");
        }

    }
}
